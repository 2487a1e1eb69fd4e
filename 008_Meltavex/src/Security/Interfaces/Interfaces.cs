// The namespace Meltavex.Security.Interfaces: NovaPacsPatientData and MainForm import it, but none
// of the types they use lives in it, so it holds no type.
namespace Meltavex.Security.Interfaces
{
}
