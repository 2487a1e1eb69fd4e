// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace SlimDX.Direct3D9
{
    public class EffectHandle
    {
        internal EffectHandle(string name) { Name = name; }
        internal string Name { get; private set; }

        public static implicit operator EffectHandle(string name) { return new EffectHandle(name); }
    }

    public struct Macro
    {
        public string Name;
        public string Definition;
        public Macro(string name, string definition) { Name = name; Definition = definition; }
    }

    public interface Include
    {
        void Open(IncludeType type, string fileName, Stream parentStream, out Stream stream);
        void Close(Stream stream);
    }

    public class EffectPool : ComObject
    {
    }

    public class TechniqueDescription
    {
        internal TechniqueDescription(string name) { Name = name; }
        public string Name { get; private set; }
        public int Passes { get { return 1; } }
    }

    public class EffectDescription
    {
        internal EffectDescription(int techniques) { Techniques = techniques; }
        public int Techniques { get; private set; }
    }

    /// <summary>
    /// An effect without a compiler: techniques are the names asked for, parameters a table of
    /// the values set.
    /// </summary>
    public class Effect : ComObject
    {
        private readonly List<EffectHandle> _techniques = new List<EffectHandle>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// The stream, macros, include handler and flags are never read, so any source gives an
        /// empty effect and no errors, where the library compiles the source and reports its
        /// errors.
        /// </summary>
        public static Effect FromStream(Device device, Stream stream, Macro[] macros, Include include, string skipConstants, ShaderFlags flags, EffectPool pool, out string compilationErrors)
        {
            compilationErrors = string.Empty;
            return new Effect();
        }

        public static Effect FromStream(Device device, Stream stream, ShaderFlags flags)
        {
            string compilationErrors;
            return FromStream(device, stream, null, null, null, flags, null, out compilationErrors);
        }

        public EffectDescription Description { get { return new EffectDescription(_techniques.Count); } }
        public EffectHandle Technique { get; set; }

        /// <summary>
        /// Any name succeeds, and a new name joins the technique list, so Description.Techniques
        /// and GetTechnique(int) see only the names asked for so far, in the order first asked.
        /// </summary>
        public EffectHandle GetTechnique(string name)
        {
            EffectHandle handle = _techniques.Find(t => t.Name == name);
            if (handle == null)
            {
                handle = new EffectHandle(name);
                _techniques.Add(handle);
            }
            return handle;
        }

        public EffectHandle GetTechnique(int index) { return _techniques[index]; }
        public TechniqueDescription GetTechniqueDescription(EffectHandle technique) { return new TechniqueDescription(technique.Name); }
        public bool ValidateTechnique(EffectHandle technique) { return technique != null; }

        public EffectHandle GetParameter(EffectHandle parent, string name) { return new EffectHandle(name); }
        public Result SetValue<T>(EffectHandle parameter, T value) where T : struct { _values[parameter.Name] = value; return ResultCode.Success; }
        public Result SetTexture(EffectHandle parameter, BaseTexture texture) { _values[parameter.Name] = texture; return ResultCode.Success; }

        /// <summary>
        /// One pass whatever the technique or flags.
        /// </summary>
        public int Begin(FX flags) { return 1; }
        public int Begin() { return Begin(FX.None); }
        public Result BeginPass(int pass) { return ResultCode.Success; }
        public Result CommitChanges() { return ResultCode.Success; }
        public Result EndPass() { return ResultCode.Success; }
        public Result End() { return ResultCode.Success; }
        public Result OnLostDevice() { return ResultCode.Success; }
        public Result OnResetDevice() { return ResultCode.Success; }
    }
}
