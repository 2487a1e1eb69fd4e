// Stand-in for the Voxar 3D ActiveX component's MessageType (a COM enum of an outside 3D engine, not
// served by any registry): the actions of IPvAutomation2.Invoke that the viewer sends.
namespace Voxar3D_ActiveX_Client
{
    public enum MessageType
    {
        MESSAGE_SET_PROPERTY = 1,
        MESSAGE_GET_PROPERTY = 2,
        MESSAGE_COMMAND = 3
    }
}
