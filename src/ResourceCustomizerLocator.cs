/*
 * Holds one shared ResourceCustomizer, which Resources.Customizer returns to callers.
 */
using Infragistics.Shared;

internal class ResourceCustomizerLocator
{
    private ResourceCustomizerLocator() { }

    /// <summary>
    /// Created once when the type initializes; readonly keeps the instance fixed.
    /// </summary>
    internal static readonly ResourceCustomizer Customizer = new ResourceCustomizer();
}
