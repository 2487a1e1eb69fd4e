using System;
using System.Diagnostics;
using System.Text;
using Meltavex.PACS.Graphics;
using Tao.OpenGl;

internal abstract class EffectBase : GraphicsObject
{
    protected OpenGlRenderer context;
    protected ShaderPass[] passes;
    protected ShaderPass activePass;

    internal void Initialize( OpenGlRenderer parent, int shaderType, Type defines )
    {
        context = parent;

        // Adds the hsader type to the dependency list
        if ( passes != null )
        {
            string dependency = BuildDefineSource(shaderType, defines);
            foreach (ShaderPass pass in passes)
            {
                pass.AddDependency(dependency);
            }
        }
    }

    protected static string BuildDefineSource(int type, Type flags)
    {
        StringBuilder sb = new StringBuilder();

        foreach (string _flag in Enum.GetNames(flags))
        {
            int flag = (int)Enum.Parse(flags, _flag);

            if (flag != 0 && (flag & type) == flag)
            {
                sb.AppendFormat("#define _{0}_;\n", _flag);
            }
        }

        return sb.ToString();
    }
    
    protected override void DisposeManaged()
    {
        // Dispose of all passes
        if ( passes != null )
        {
            foreach( ShaderPass pass in passes )
            {
                pass.Dispose();
            }
            passes = null;
        }
        base.DisposeManaged();
    }

    internal void UsePass( int _pass )
    {
        if ( passes != null )
        {
            // Choose the correct pass
            foreach ( ShaderPass pass in passes )
            {
                if ( pass.PassIndex == _pass )
                {
                    Gl.glUseProgram( pass.ProgramId );
                    base.CheckGlError();
                    activePass = pass;
                    return;
                }
            }
        }
    }

    protected void CheckLinkStatus()
    {
        if ( activePass != null )
        {
            ShaderPass currentPass = activePass;
            Gl.glValidateProgram( currentPass.ProgramId );

            int validated;
            Gl.glGetProgramiv( currentPass.ProgramId, Gl.GL_VALIDATE_STATUS, out validated );

            // if shader program is invalid, write associated information to the trace
            if ( validated != Gl.GL_TRUE )
            {
                // first obtain the size of the string
                int logLen;
                Gl.glGetProgramiv( currentPass.ProgramId, Gl.GL_INFO_LOG_LENGTH, out logLen );

                // then get the actual log
                int actualLen;
                StringBuilder generalLog = new StringBuilder( logLen );
                Gl.glGetProgramInfoLog( currentPass.ProgramId, logLen, out actualLen, generalLog );
                generalLog.AppendLine( currentPass.ToString() );
                Trace.WriteLine( generalLog.ToString() );
            }
        }
    }

    protected void SetBool(string var, bool value)
    {
        int location = GetUniformLocation(var);

        if (location != -1)
            Gl.glUniform1i(location, value ? Gl.GL_TRUE : Gl.GL_FALSE);
    }

    protected void SetFloat( string var, float data )
    {
        int location = GetUniformLocation( var );

        if ( location != -1 ) 
            Gl.glUniform1f( location, data );
    }

    protected void SetVector2( string var, Vector2 data )
    {
        int location = GetUniformLocation( var );
        
        if( location != -1 )
            Gl.glUniform2f( location, data.X, data.Y );
    }

    protected void SetVector3( string var, Vector3 data )
    {
        int location = GetUniformLocation( var );
        
        if( location != -1 )
            Gl.glUniform3f( location, data.X, data.Y, data.Z );
    }

    protected void SetVector4( string var, Vector4 data )
    {
        int location = GetUniformLocation( var );
        
        if( location != -1 )
            Gl.glUniform4f( location, data.X, data.Y, data.Z, data.W );
    }

    protected void SetInt( string var, int data )
    {
        int location = GetUniformLocation( var );
        
        if( location != -1 )
            Gl.glUniform1i( location, data );
    }

    protected void SetMatrix( string var, Matrix data )
    {
        int location = GetUniformLocation( var );

        if( location != -1 )
        {
            Gl.glUniformMatrix4fv( location, 1, Gl.GL_FALSE, data.ToArray() );
        }
    }

    protected void SetTexture2D( string var, ITexture2D image, int samplerIndex )
    {
        if ( HasUniform( var ) )
        {
            TextureBase nativeTexture = image as TextureBase;
            if (nativeTexture == null)
            {
                Gl.glActiveTexture(Gl.GL_TEXTURE0 + samplerIndex);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
                base.CheckGlError();
                SetInt(var, samplerIndex);
                return;
            }

            nativeTexture.AssignToSampler(samplerIndex, false);
            SetInt( var, samplerIndex );
        }
    }

    protected void SetTexture3D( string var, ITexture3D image, int samplerIndex )
    {
        if( HasUniform( var ) )
        {
            TextureBase nativeTexture = image as TextureBase;
            if (nativeTexture == null)
            {
                Gl.glActiveTexture(Gl.GL_TEXTURE0 + samplerIndex);
                Gl.glBindTexture(Gl.GL_TEXTURE_3D, 0);
                base.CheckGlError();
                SetInt(var, samplerIndex);
                return;
            }

            nativeTexture.AssignToSampler(samplerIndex, false);
            SetInt( var, samplerIndex );
        }
    }

    protected int GetUniformLocation( string var )
    {
        if ( activePass == null )
        {
            Trace.WriteLine( String.Format( "Unable to get variable {0}, there is no technique set.", var ) );
            return -1;
        }

        return Gl.glGetUniformLocation( activePass.ProgramId, var );
    }

    protected bool HasUniform( string var )
    {
        return GetUniformLocation( var ) != -1;
    }

    protected virtual void Begin()
    {
        Validate();
    }

    protected virtual void End()
    {}

    protected void Validate()
    {
        CheckLinkStatus();
    }

    // Sets all the variables related to ITextureParams<ITexture2D>
    protected void SetTextureParams2D(
        ITextureParams<ITexture2D> oldData,
        ITextureParams<ITexture2D> updatedData,
        int samplerIndex,
        string suffix = "" 
        )
    {
        if (oldData == null || oldData.Intercept != updatedData.Intercept)
        {
            SetFloat("Intercept" + suffix, updatedData.Intercept);
        }

        if (oldData == null || oldData.Slope != updatedData.Slope)
        {
            SetFloat("Slope" + suffix, updatedData.Slope);
        }

        if (oldData == null || oldData.Texture != updatedData.Texture)
        {
            SetTexture2D("Image" + suffix, updatedData.Texture, samplerIndex);
        }

        Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, updatedData.MagFilter == FilteringTechnique.Nearest ? Gl.GL_NEAREST : Gl.GL_LINEAR);
        Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, updatedData.MagFilter == FilteringTechnique.Nearest ? Gl.GL_NEAREST : Gl.GL_LINEAR);

        // TextureTransform Must always be set because Matrix is a value type
        SetMatrix("TextureTransform" + suffix, updatedData.TextureTransform * updatedData.Texture.TextureTransform);

        if (oldData == null || oldData.ParameterizedFilter_B != updatedData.ParameterizedFilter_B)
        {
            SetFloat("ParameterizedFilter_B" + suffix, updatedData.ParameterizedFilter_B);
        }

        if (oldData == null || oldData.ParameterizedFilter_C != updatedData.ParameterizedFilter_C)
        {
            SetFloat("ParameterizedFilter_C" + suffix, updatedData.ParameterizedFilter_C);
        }

        if (oldData == null || oldData.HasPixelPadding != updatedData.HasPixelPadding)
        {
            SetBool("HasPixelPadding" + suffix, updatedData.HasPixelPadding);
        }

        if (oldData == null || oldData.PixelPaddingMin != updatedData.PixelPaddingMin)
        {
            SetFloat("PixelPaddingMin" + suffix, updatedData.PixelPaddingMin);
        }

        if (oldData == null || oldData.PixelPaddingMax != updatedData.PixelPaddingMax)
        {
            SetFloat("PixelPaddingMax" + suffix, updatedData.PixelPaddingMax);
        }

        SetVector2("size_source" + suffix, new Vector2(updatedData.Texture.PixelRegion.Width, 
                                                       updatedData.Texture.PixelRegion.Height));
    }

    // Sets all the variables related to ITextureParams<ITexture3D>
    protected void SetTextureParams3D(
        ITextureParams<ITexture3D> oldData,
        ITextureParams<ITexture3D> updatedData,
        int samplerIndex,
        string suffix = ""
        )
    {
        if (oldData == null || oldData.Intercept != updatedData.Intercept)
        {
            SetFloat("Intercept" + suffix, updatedData.Intercept);
        }

        if (oldData == null || oldData.Slope != updatedData.Slope)
        {
            SetFloat("Slope" + suffix, updatedData.Slope);
        }

        if (oldData == null || oldData.Texture != updatedData.Texture)
        {
            SetTexture3D("Volume" + suffix, updatedData.Texture, samplerIndex);
        }

        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MAG_FILTER, updatedData.MagFilter == FilteringTechnique.Nearest ? Gl.GL_NEAREST : Gl.GL_LINEAR);
        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MIN_FILTER, updatedData.MagFilter == FilteringTechnique.Nearest ? Gl.GL_NEAREST : Gl.GL_LINEAR);

        // TextureTransform Must always be set because Matrix is a value type
        SetMatrix("TextureTransform" + suffix, updatedData.TextureTransform * updatedData.Texture.TextureTransform);

        if (oldData == null || oldData.ParameterizedFilter_B != updatedData.ParameterizedFilter_B)
        {
            SetFloat("ParameterizedFilter_B" + suffix, updatedData.ParameterizedFilter_B);
        }

        if (oldData == null || oldData.ParameterizedFilter_C != updatedData.ParameterizedFilter_C)
        {
            SetFloat("ParameterizedFilter_C" + suffix, updatedData.ParameterizedFilter_C);
        }

        if (oldData == null || oldData.HasPixelPadding != updatedData.HasPixelPadding)
        {
            SetBool("HasPixelPadding" + suffix, updatedData.HasPixelPadding);
        }

        if (oldData == null || oldData.PixelPaddingMin != updatedData.PixelPaddingMin)
        {
            SetFloat("PixelPaddingMin" + suffix, updatedData.PixelPaddingMin);
        }

        if (oldData == null || oldData.PixelPaddingMax != updatedData.PixelPaddingMax)
        {
            SetFloat("PixelPaddingMax" + suffix, updatedData.PixelPaddingMax);
        }

        SetVector3("size_source" + suffix, updatedData.Texture.PixelRegion.Size);
    }
}
