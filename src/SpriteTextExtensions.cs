/*
 * Fades or sets the alpha of a SpriteText. The fade is a per-frame coroutine, and the set applies
 * at once. Both clamp alpha and then run an optional callback.
 */
using System;
using System.Collections;

using UnityEngine;

public static class SpriteTextExtensions
{
	public static IEnumerator FadeOut( this SpriteText textObj, float duration = 1.0f, Action onComplete = null )
	{
		Dbug.log( "alpha: {0}", textObj.Color );

		if ( duration <= 0 )
		{
			duration = 1.0f;
		}
		
		Color col = textObj.Color;
		float startingAlpha = col.a;
		// Each frame subtracts the starting alpha divided by duration, scaled by frame time, from
		// the text's current alpha. The RGB values come from the color captured before the loop.
		while ( textObj.Color.a > 0 )
		{
			float alpha = textObj.Color.a;
			alpha -= Time.deltaTime * startingAlpha / duration;
			
			if ( alpha < 0 )
			{
				alpha = 0.0f;
			}
			
			col = new Color( col.r, col.g, col.b, alpha );
			textObj.SetColor( col );
			yield return null;
		}

		if ( null != onComplete )
		{
			onComplete();
		}
	}

	/// <summary>
	/// Clamps alpha to 0–1 and keeps the text's current RGB values.
	/// </summary>
	public static void SetAlpha( this SpriteText textObj, float alpha = 1.0f, Action onComplete = null )
	{
		if ( alpha < 0 )
		{
			alpha = 0.0f;
		}
		else if ( alpha > 1 )
		{
			alpha = 1.0f;
		}
		
		Color col = textObj.Color;
		col = new Color( col.r, col.g, col.b, alpha );
		textObj.SetColor( col );
		
		if ( null != onComplete )
		{
			onComplete();
		}
	}
}
