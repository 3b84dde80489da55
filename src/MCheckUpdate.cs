/*
 * Models a version-check response: an asset group with a list of named, individually versioned
 * asset URLs, a static database version with its data and language URLs, and a version and URL per
 * platform.
 */
using System;
using System.Collections.Generic;

public class MCheckUpdate
{
    public MUpdateAssets AssetVersion { get; set; }
    public MUpdateStaticAsset StaticdbVersion { get; set; }
    public List<MPlatformVersion> PlatformVersions { get; set; }

    public class MUpdateAssets
    {
        public String Version { get; set; }
        public string ClientVersion { get; set; }
        public List<MUpdateAsset> Assets { get; set; }
    }

    public class MUpdateAsset
    {
        public string Name { get; set; }
        /// <summary>
        /// Each asset's version is an integer, while the group Version and ClientVersion are
        /// strings.
        /// </summary>
        public Int32 Version { get; set; }
        public string Url { get; set; }
    }

    public class MUpdateStaticAsset
    {
        public String Version { get; set; }
        public string ClientVersion { get; set; }
        public string Url { get; set; }
        public string UrlLanguage { get; set; }
    }

    public class MPlatformVersion
    {
        public String Platform { get; set; }
        public String Version { get; set; }
        public String Url { get; set; }
    }

}
