using System.Reflection;

// The version of the studio's editors (as Editors'); ImagesEditor.CheckVersion compares the project's version with it.
[assembly: AssemblyVersion("4.1.5.0")]
