using System;
using Meltavex.Common.Remoting;
using Meltavex.Multimedia.DictationLauncher;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
  //Responsible for managing single instance activation
  public delegate void ActivateSingleInstanceDelegate(string[] args);
  public class SingleInstance : MarshalByRefObject
  {
    //Static members ---------------------------------
    //the singelton instance of this object.
    private static SingleInstance _singleInstance;
    //the delegate to call upon activation.
    private static ActivateSingleInstanceDelegate _activateSingleInstanceDelegate;
    //keep a reference to the single instance mutext.
    private static System.Threading.Mutex _singleInstanceMutex;

    [System.Runtime.InteropServices.DllImport("kernel32.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    public static extern bool ProcessIdToSessionId(uint processId, out uint sessionId);

    //Returns true if this is a single running process and false otherwise.
    public static bool IsSingleInstance(string applicationName, ActivateSingleInstanceDelegate activateSingleInstanceDelegate, ushort port, string[] args)
    {
      if (_singleInstance != null)
        return true;

      try
      {
        uint sessionId;
        System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
        ProcessIdToSessionId((uint)currentProcess.Id, out sessionId);
        port += (ushort)sessionId;
      }
      catch
      {

      }

      try
      {
        SingleInstance si = new SingleInstance(applicationName, port, activateSingleInstanceDelegate, args);
        return true;
      }
      catch (MultipleInstancesException)
      {
        return false;
      }
    }

    //Instance members -------------------------------
    internal SingleInstance(string applicationName, ushort port, ActivateSingleInstanceDelegate activateSingleInstanceDelegate, string[] args)
    {
      //Check to see if there is another instance running.
      bool isSingle = false;
      _singleInstanceMutex = new System.Threading.Mutex(true, applicationName, out isSingle);

      //if not isSingle then signal and throw an exception.
      if (isSingle == false)
      {
        try
        {
          SingleInstance si = RemotingHelper.GetRemoteObject
            <SingleInstance>(applicationName, "localhost", (int)port);
          si.ActivateSingleInstance(args);
        }
        catch (Exception ex)
        {
          throw new ApplicationException(Strings.R_SingleInstance0001, ex);
        }
        throw new MultipleInstancesException();
      }

      //keep a reference to the single instance.
      _singleInstance = this;
      _activateSingleInstanceDelegate = activateSingleInstanceDelegate;
      RemotingHelper.PrepareHost((int)port, false);
      RemotingHelper.HostObjectForRemoteAccess(_singleInstance, applicationName);
    }

    public void ActivateSingleInstance(string[] args)
    {
      if (_activateSingleInstanceDelegate != null)
        _activateSingleInstanceDelegate(args);
    }
    //Lease management.
    public override object InitializeLifetimeService()
    {
      return null;
    }

    public class MultipleInstancesException : Exception
    {
      public MultipleInstancesException()
        : base(Strings.R_SingleInstance0002)
      {
      }
    }
  }
}
