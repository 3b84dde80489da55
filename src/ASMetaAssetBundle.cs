/*
 * Serializable data holder pairing a string nameURL with an integer version.
 */
using System;

[Serializable]
public class ASMetaAssetBundle
{
	public string nameURL;

	public int version;
}
