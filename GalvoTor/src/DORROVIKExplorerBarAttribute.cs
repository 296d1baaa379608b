/*
 * Declares the class attribute that the registration code reads to get an explorer bar's display
 * name, help text and style flags, and the flag enum that names those styles.
 */
using System;

namespace GalvoTor
{
  // Attribute id needed by installation programm registry
  [AttributeUsage(AttributeTargets.Class)]
    public class DORROVIKExplorerBarAttribute : Attribute
  {
    public ExplorerBarStyle Style;
    public string Name;
    public string HelpText;

    public DORROVIKExplorerBarAttribute()
    {
    }

    public DORROVIKExplorerBarAttribute(string name, ExplorerBarStyle style)
    {
      Name = name;
      Style = style;
    }    
  }
  
  [Serializable]
    public enum ExplorerBarStyle : uint
    {
    Vertical = 0x0001,
    Horizontal = 0x0002,
    ExplorerToolbar = 0x0004
  }
}
