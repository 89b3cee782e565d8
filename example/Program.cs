// The host's part, as the Unity engine would play it: requests one text through UFResource and
// plays the stand-in engine's frames until the request has called back.
using System;
using System.IO;
using UnityEngine;
using UnityFramework.Resource;

if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- <path or URL>");
    return 1;
}
string url = args[0].Contains("://") ? args[0] : new Uri(Path.GetFullPath(args[0])).AbsoluteUri;
string text = null;
bool failed = false;
UFResource.ReqText(url, loaded => text = loaded, () => failed = true);
while (text == null && !failed)
{
    EngineLoop.PlayFrame(1f / 60);
}
Console.WriteLine(failed ? "Failed to load " + url + " after its retries." : text);
return failed ? 1 : 0;
