/*
 * Coroutines that fade or set the alpha of a GameObject's MeshRenderer material, running an
 * optional callback at the end. A missing renderer or material skips the color change but still
 * runs the callback.
 */
using System;
using System.Collections;

using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// Lowers alpha each frame by the starting alpha divided by duration. For example, alpha 0.5
	/// over 2 seconds drops 0.25 per second and reaches 0 in 2 seconds. A duration of zero or less
	/// becomes 1.
	/// </summary>
	public static IEnumerator FadeOut( this GameObject gameObj, float duration = 1.0f, Action onComplete = null )
	{
		if ( duration <= 0 )
		{
			duration = 1.0f;
		}

		MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();
		if ( null != renderer && null != renderer.material )
		{
			Color color = renderer.material.color;
			float startingAlpha = renderer.material.color.a;
			float alpha = 1.0f;
			while ( renderer.material.color.a > 0 )
			{
				alpha = color.a;
				alpha -= Time.deltaTime * startingAlpha / duration;

				if ( alpha < 0 )
				{
					alpha = 0.0f;
				}
				color = new Color( color.r, color.g, color.b, alpha );
				renderer.material.color = color;
				yield return null;
			}
		}

		if ( null != onComplete )
		{
			onComplete();
		}
	}

	/// <summary>
	/// Raises alpha by 1/duration per second whatever the start value, so a fade that begins at 0.5
	/// takes half the duration.
	/// </summary>
	public static IEnumerator FadeIn( this GameObject gameObj, float duration = 1.0f, Action onComplete = null )
	{
		if ( duration <= 0 )
		{
			duration = 1.0f;
		}
		
		MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();
		if ( null != renderer && null != renderer.material )
		{
			Color color = renderer.material.color;
			float endAlpha = 1.0f;
			float alpha = 0.0f;
			while ( renderer.material.color.a < 1 )
			{
				alpha = color.a;
				alpha += Time.deltaTime * endAlpha / duration;

				if ( alpha > 1.0f )
				{
					alpha = 1.0f;
				}

				color = new Color( color.r, color.g, color.b, alpha );
				renderer.material.color = color;
				yield return null;
			}
		}

		if ( null != onComplete )
		{
			onComplete();
		}
	}

	/// <summary>
	/// Clamps alpha to 0–1 and applies it at once. The coroutine waits one frame only when no
	/// callback is given.
	/// </summary>
	public static IEnumerator SetAlpha( this GameObject gameObj, float alpha = 1.0f, Action onComplete = null )
	{
		if ( alpha < 0 )
		{
			alpha = 0.0f;
		}
		else if ( alpha > 1 )
		{
			alpha = 1.0f;
		}

		MeshRenderer renderer = gameObj.GetComponent<MeshRenderer>();
		if ( null != renderer && null != renderer.material )
		{
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
		
		if ( null != onComplete )
		{
			onComplete();
		}
		else
		{
			yield return null;
		}
	}
}
