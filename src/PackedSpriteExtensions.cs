/*
 * Clamps alpha to 0–1 and replaces only the sprite color's alpha through SetColor. The optional
 * callback then runs at once.
 */
using System;

using UnityEngine;

public static class PackedSpriteExtensions
{
	public static void SetAlpha( this PackedSprite sprite, float alpha = 1.0f, Action onComplete = null )
	{
		if ( alpha < 0 )
		{
			alpha = 0.0f;
		}
		else if ( alpha > 1 )
		{
			alpha = 1.0f;
		}

		Color col = sprite.Color;
		col = new Color( col.r, col.g, col.b, alpha );
		sprite.SetColor( col );

		if ( null != onComplete )
		{
			onComplete();
		}
	}
}
