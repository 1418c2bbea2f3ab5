using System.Collections.Generic;

namespace AquariusService.Models
{
    /// <summary>
    /// A list of native script ids as the web service sends it: {"scripts":["1001","1002"]}.
    /// </summary>
    public class ScriptList
    {
        public List<string> Scripts { get; set; } = new List<string>();
    }

    /// <summary>
    /// The ids answered by AquariusHelper.LoadScripts and GetScriptAfter. The Scripts member comes
    /// from ScriptList, as C# allows no member named like its own class.
    /// </summary>
    public class Scripts : ScriptList
    {
    }
}
