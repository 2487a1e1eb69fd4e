// The Meltavex.Console.Data namespace: DictationUploadManager and Preferences name it in a using,
// but use none of its types. It is declared here, in the program only, because a Meltavex.Console
// namespace in the library would hide System.Console from the library's Meltavex.* code.
namespace Meltavex.Console.Data
{
}
