namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// A manager that keeps objects of type <typeparamref name="T"/> (such as decoded frames) in
  /// memory on behalf of their owner.
  /// </summary>
  public interface IObjectMemoryManager<T>
  {
  }
}
