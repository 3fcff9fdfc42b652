// Stand-in for the Branch deep-linking SDK (namespace BranchUnity): it prints what it is given and
// answers share requests through the callback with a link made from the object and properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BranchUnity
{
    public sealed class BranchData
    {
        public static BranchData Instance { get; } = new BranchData();
        public bool simulateFreshInstalls;
    }

    public sealed class BranchUniversalObject
    {
        public string canonicalIdentifier = "", title = "", contentDescription = "", imageUrl = "";
        public Dictionary<string, string> metadata = new Dictionary<string, string>();
        public string ToJsonString() => System.Text.Json.JsonSerializer.Serialize(new { canonicalIdentifier, title, contentDescription, imageUrl, metadata });
    }

    public sealed class BranchLinkProperties
    {
        public List<string> tags = new List<string>();
        public string feature = "", channel = "", stage = "";
        public Dictionary<string, string> controlParams = new Dictionary<string, string>();
        public string ToJsonString() => System.Text.Json.JsonSerializer.Serialize(new { tags, feature, channel, stage, controlParams });
    }

    public static class Branch
    {
        public static void setDebug() => Console.WriteLine("[Branch] debug");
        public static void setIdentity(string userId) => Console.WriteLine("[Branch] identity " + userId);

        public static void initSession(Action<BranchUniversalObject, BranchLinkProperties, string> callback)
        {
            Console.WriteLine("[Branch] session started");
            // The callback runs before initSession returns, with empty objects and no error; the
            // real SDK calls back later with the opening link's data.
            callback(new BranchUniversalObject(), new BranchLinkProperties(), null);
        }

        public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message,
            Action<Dictionary<string, string>, string> callback)
        {
            Console.WriteLine("[Branch] share \"" + message + "\" " + universalObject.ToJsonString() + " " + linkProperties.ToJsonString());
            string query = string.Join("&", new[] { "feature=" + linkProperties.feature, "channel=" + linkProperties.channel, "stage=" + linkProperties.stage }
                .Concat(linkProperties.tags.Select(t => "tag=" + t)).Select(s => Uri.EscapeDataString(s).Replace("%3D", "=")));
            callback(new Dictionary<string, string>
            {
                { "sharedLink", "https://link.invalid/" + Uri.EscapeDataString(universalObject.canonicalIdentifier) + "?" + query },
                { "sharedChannel", linkProperties.channel }
            }, null);
        }
    }
}
