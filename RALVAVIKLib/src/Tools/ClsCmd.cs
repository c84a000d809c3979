/*
 * Holds a command's name, its display text and the event handler to call for it; the parameterless
 * constructor leaves both strings empty and the handler null.
 */
using System;

namespace RALVAVIK.Lib.Tools
{
    public class ClsCmd
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public EventHandler CallFunction { get; set; }

        public ClsCmd()
        {
            Name = string.Empty;
            Text = string.Empty;
            CallFunction = null;
        }

        public ClsCmd(string xName, string xText, EventHandler xFun)
        {
            Name = xName;
            Text = xText;
            CallFunction = xFun;
        }
    }
}
