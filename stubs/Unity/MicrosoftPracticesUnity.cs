// Stand-in for the old namespace of the Unity container (Microsoft.Practices.Unity). The served
// Unity 5 package holds the types under Unity, Unity.Lifetime and Unity.Injection; Meltavex.csproj
// imports those namespaces globally, so this empty namespace only lets the code's using lines resolve.
namespace Microsoft.Practices.Unity
{
}
