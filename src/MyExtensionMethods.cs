/*
 * Returns the compile-time type argument T, not the runtime type of source.
 */
using System;
using UnityEngine;

public static class MyExtensionMethods
{
	public static Type GetRealType<T>(this T source)
	{
		return typeof(T);
	}
}
