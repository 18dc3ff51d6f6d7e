/*
 * Lists target platforms; None is the starting value Settings uses.
 */
namespace Branonia.Framework.Utilities
{
    public enum Platform
    {
        None,
        IOS,
        Android,
        WinRT,
        WP8,
    }  
}
