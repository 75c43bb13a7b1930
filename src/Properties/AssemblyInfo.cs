using System.Windows;

// The default styles of the editor's controls are in Themes/generic.xaml of this assembly; there are no theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
