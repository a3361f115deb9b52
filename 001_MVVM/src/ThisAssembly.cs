using System;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly {

    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "0.4.2.41539";
    internal const string AssemblyInformationalVersion = "0.4.2+a243837e52";
    internal const string AssemblyName = "Garrodex.MVVM.Abstractions";
    internal const string AssemblyTitle = "Garrodex.MVVM.Abstractions";
    internal const string AssemblyVersion = "0.4.0.0";
    internal const string GitCommitId = "a243837e52df81628d605ef99d97ed5f30148839";
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = true;
    internal const string RootNamespace = "Garrodex.MVVM";
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(639174540300000000L, DateTimeKind.Utc);
    internal static readonly DateTime GitCommitDate = new DateTime(639174540300000000L, DateTimeKind.Utc);
}
