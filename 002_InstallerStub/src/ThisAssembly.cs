using System;

/// <summary>
/// Provides programmatic access to the assembly version metadata stored in Git.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
internal static partial class ThisAssembly {
    /// <summary>
    /// The commit ID for the source code in the assembly.
    /// </summary>
    internal const string GitCommitId = "a243837e52df81628d605ef99d97ed5f30148839";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string RootNamespace = "InstallerStub";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string AssemblyFileVersion = "0.4.2.41539";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string AssemblyInformationalVersion = "0.4.2+a243837e52";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string AssemblyTitle = "pelsara App Installer";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string AssemblyVersion = "0.4.0.0";

    /// <summary>
    /// The value of the MSBuild property <c>Configuration</c>.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const string AssemblyName = "InstallerStub";

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639174540300000000, DateTimeKind.Utc);

    /// <summary>
    /// The value of the MSBuild property <c></c>.
    /// </summary>
    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(639174540300000000, DateTimeKind.Utc);
}
