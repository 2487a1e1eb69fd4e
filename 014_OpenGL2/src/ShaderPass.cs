using System.Collections.Generic;
using System.Text;
using Tao.OpenGl;

/// <summary>
/// One pass of an effect: a GL program and the source pieces (defines) it is built with.
/// </summary>
internal class ShaderPass : GraphicsObject
{
    private readonly List<string> dependencies = new List<string>();

    public int PassIndex { get; private set; }

    public int ProgramId { get; private set; }

    public void AddDependency(string source)
    {
        dependencies.Add(source);
    }

    protected override void DisposeManaged()
    {
        if (ProgramId != 0)
            Gl.glDeleteProgram(ProgramId);
        ProgramId = 0;
        base.DisposeManaged();
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("Pass {0} (program {1})", PassIndex, ProgramId).AppendLine();
        foreach (string source in dependencies)
            sb.Append(source);
        return sb.ToString();
    }
}
