/*
 * Base for the shader effects: it compiles an embedded .fx resource with macros built from feature
 * flags and resolves #include through embedded resources. It also passes values and render state
 * from parameter objects to the effect or to the DriverRenderer. Subclasses name the resource
 * through FX_FILE, need LoadContent called first, and wrap each draw in Begin, CommitChanges and
 * End. Technique and parameter handles are looked up by name once and cached.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal abstract class EffectBase : ObjectBase, Include, IParamSetter
	{
		/// <summary>
		/// Set by LoadContent; the render-state setters and the subclasses' Draw methods
		/// dereference it.
		/// </summary>
		protected DriverRenderer _renderer = null;
		/// <summary>
		/// Stays null when FX_FILE is empty; SetTechnique, Begin, CommitChanges, End and the
		/// parameter setters then do nothing.
		/// </summary>
		protected Effect _effect = null;
		/// <summary>
		/// Holds technique handles and parameter handles in one map, including null handles for
		/// parameters the effect does not have.
		/// </summary>
		protected Dictionary<string, EffectHandle> _handleMap = new Dictionary<string, EffectHandle>();
		
		protected abstract string FX_FILE
		{
			get;
		}
		
		//helper to convert from the CSmapping enumeration to a HLSL Macro
		protected static List<Macro> FlagsToMacros( Int32 flags, Type enumType )
		{
			// Example: with enum members A=1, B=2, C=4 and flags 5, this yields _A_ and _C_, then
			// _DX9_. A zero member is skipped because it would match any flags, and a multi-bit
			// member matches only when all its bits are set.
			List<Macro> macroList = new List<Macro>();
			foreach( string flagString in Enum.GetNames( enumType ) )
			{
				Int32 flag = ( Int32 )Enum.Parse( enumType, flagString );
				if( flag != 0 )
				{
					if( ( flag & flags ) == flag )
					{
						Macro m = new Macro()
						{
							Name = "_" + flagString + "_",
							Definition = ""
						};
						macroList.Add( m );
					}
				}
			}
			Macro api = new Macro()
			{
				Name = "_DX9_",
				Definition = ""
			};
			macroList.Add( api );
			return macroList;
		}

		/// <summary>
		/// Stores the renderer even when no effect is loaded, so the render-state setters still
		/// work. Direct3D9 exceptions are rethrown wrapped with a compilation message.
		/// </summary>
		internal virtual void LoadContent( DriverRenderer renderer, Int32 flags, Type flagEnumType )
		{
			_renderer = renderer;
			if( String.IsNullOrEmpty( FX_FILE ) )
				return;
			string errorMessages = "";
			try
			{
				// The effect is compiled with this object as its include handler, so #include
				// lines in the shader go through Include.Open.
				Macro[] macros = FlagsToMacros( flags, flagEnumType ).ToArray();
				using( System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( FX_FILE ) )
				{
					ShaderFlags shaderFlags = 0;
					shaderFlags |= ShaderFlags.OptimizationLevel3;
					shaderFlags |= ShaderFlags.SkipValidation;
					_effect = Effect.FromStream( GetDevice( renderer ), stream, macros, this, null, shaderFlags, null, out errorMessages );
				}
			}
			catch( Direct3D9Exception d3d9Exception )
			{
				throw new Direct3D9Exception( "Shader compilation failed", d3d9Exception );
			}
			catch( InvalidDataException iex )
			{
				throw iex;
			}
			catch( Exception )
			{
			}
			finally
			{
				// Any compiler output is traced between banners naming the resource.
				if( !String.IsNullOrEmpty( errorMessages ) )
				{
					System.Diagnostics.Trace.WriteLine( "**********" + FX_FILE + "**********" );
					System.Diagnostics.Trace.WriteLine( errorMessages );
				}
			}
		}
		
		/// <summary>
		/// Nearest maps to point sampling; every other technique becomes linear.
		/// </summary>
		protected static TextureFilter ConvertFilter( FilteringTechnique filter )
		{
			switch( filter )
			{
				case FilteringTechnique.Nearest:
					return TextureFilter.Point;
				default:
					return TextureFilter.Linear;
			}
		}

		#region Include methods
		void Include.Close( System.IO.Stream stream )
		{
			stream.Close();
		}
		
		void Include.Open( IncludeType includeType,
							 string     fileName,
							 Stream     parentStream,
							 out Stream stream )
		{
			// The include is resolved only against the embedded resource namespace; the include
			// type and the parent stream are not used.
			stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "Meltavex.PACS.Graphics.DirectX9.Resources." + fileName );
		}
	#endregion Include members
		
		#region IParamSetter methods
		void IParamSetter.SetTexture( string name, ITexture2D texture )
		{
			SetTexture( name, texture );
		}

		void IParamSetter.SetTexture( string name, ITexture3D texture )
		{
			SetTexture( name, texture );
		}

		void IParamSetter.SetValue( string name, Matrix value )
		{
			SetValue( name, Convert( value ) );
		}

		void IParamSetter.SetValue( string name, Vector2 value )
		{
			SetValue( name, Convert( value ) );
		}

		void IParamSetter.SetValue( string name, Vector3 value )
		{
			SetValue( name, Convert( value ) );
		}

		void IParamSetter.SetValue( string name, Vector4 value )
		{
			SetValue( name, Convert( value ) );
		}

		void IParamSetter.SetValue( string name, PixelValue value )
		{
			SetValue( name, value );
		}

		void IParamSetter.SetValue( string name, float value )
		{
			SetValue( name, value );
		}

		void IParamSetter.SetValue( string name, bool value )
		{
			SetValue( name, value );
		}

		void IParamSetter.SetBlending( BlendingTechnique technique, float factor )
		{
			_renderer.BlendingTechnique = technique;
			// The factor is stored only for BlendFactor; with any other technique the renderer
			// keeps its previous factor.
			if( technique == BlendingTechnique.BlendFactor )
			    _renderer.BlendFactor = factor;
		}

		void IParamSetter.SetFiltering( string name, FilteringTechnique technique )
		{
			TextureFilter filter = ConvertFilter( technique );
			SetValue( name, filter );
		}

		void IParamSetter.SetClipping( IEnumerable<Plane> planes )
		{
			// Passes the view and projection that are current on the renderer at call time, so the
			// order of this call relative to SetView and SetProjection matters.
			_renderer.SetClippingPlanes( planes, _renderer.ViewTransform, _renderer.ProjectionTransform );
		}

		void IParamSetter.SetCulling( Boolean enable )
		{
			_renderer.Culling = enable;
		}

		void IParamSetter.SetWireframe( Boolean enable )
		{
			_renderer.Wireframe = enable;
		}

		void IParamSetter.SetMultiSampling( Boolean enable )
		{
			_renderer.MultiSampling = enable;
		}

		void IParamSetter.SetZbuffer( Boolean enable )
		{
			_renderer.ZBuffer = enable;
		}

		void IParamSetter.SetWorld( Matrix world )
		{
			_renderer.WorldTransform = world;
		}

		void IParamSetter.SetView( Matrix view )
		{
			_renderer.ViewTransform = view;
		}

		void IParamSetter.SetProjection( Matrix projection )
		{
			_renderer.ProjectionTransform = projection;
		}
	#endregion IParamSetter methods

		#region DriverRenderer calls
		internal virtual void SetTechnique( string name )
		{
			if( _effect == null )
				return;
			// Example: if "Render" is missing or fails validation on this device, the first
			// technique whose name starts with "Render_" and validates is used, such as
			// "Render_SM2". It is cached under "Render", so the search runs only once.
			if( _handleMap.ContainsKey( name ) == false )
			{
				EffectHandle handle = _effect.GetTechnique( name );
				if( handle == null || _effect.ValidateTechnique( handle ) == false )
				{
					for( Int32 i = 0; i < _effect.Description.Techniques; ++i )
					{
						handle = _effect.GetTechnique( i );
						if( _effect.GetTechniqueDescription( handle ).Name.StartsWith( name + "_" ) && _effect.ValidateTechnique( handle ) )
						{
							System.Diagnostics.Trace.WriteLine( "Using technique : " + _effect.GetTechniqueDescription( handle ).Name );
							break;
						}
						else
							handle = null;
					}
				}
				// When no technique matches, nothing is cached, so every later call searches again
				// before throwing.
				if( handle == null )
					throw new Exception( "Valid technique not found: " + name );
				_handleMap.Add( name, handle );
			}
			_effect.Technique = _handleMap[ name ];
		}

		protected override void DisposeManaged()
		{
			if( _effect != null )
			{
				_effect.Dispose();
				_effect = null;
			}
			base.DisposeManaged();
		}

		internal void OnLostDevice()
		{
			if( _effect != null )
				_effect.OnLostDevice();
		}

		internal void OnResetDevice()
		{
			if( _effect != null )
				_effect.OnResetDevice();
		}

		/// <summary>
		/// Starts the effect without saving device state and opens only pass 0. The pass count is
		/// returned, but no other pass is run. With no effect loaded it returns 1. Each call must
		/// be paired with End.
		/// </summary>
		protected virtual Int32 Begin()
		{
			if( _effect != null )
			{
				Int32 passes = _effect.Begin( FX.DoNotSaveState );
				_effect.BeginPass( 0 );
				return passes;
			}
			return 1;
		}

		protected virtual void CommitChanges()
		{
			if( _effect != null )
				_effect.CommitChanges();
		}

		protected virtual void End()
		{
			if( _effect != null )
			{
				_effect.EndPass();
				_effect.End();
			}
		}

		protected EffectHandle GetParameter( string name )
		{
			EffectHandle handle = null;
			// A cached null handle comes back as null, so a missing parameter costs one lookup and
			// is then skipped by the setters.
			if( _effect != null && !_handleMap.TryGetValue( name, out handle ) )
			{
				handle = _effect.GetParameter( null, name );
				_handleMap[ name ] = handle;
			}
			return handle;
		}

		protected void SetTexture( string name, ITexture2D texture )
		{
			EffectHandle handle = GetParameter( name );
			// A null texture clears the binding; a non-null one must be the DirectX 9 Texture2D
			// wrapper, which supplies the Direct3D texture.
			if( handle != null )
				_effect.SetTexture( handle, ( texture == null ? null : ( texture as Texture2D ).Texture ) );
		}

		protected void SetTexture( string name, ITexture3D texture )
		{
			EffectHandle handle = GetParameter( name );
			if( handle != null )
				_effect.SetTexture( handle, ( texture == null ? null : ( texture as Texture3D ).VolumeTexture ) );
		}

		protected void SetValue< T >( string name, T value ) where T : struct
		{
			EffectHandle handle = GetParameter( name );
			if( handle != null )
				_effect.SetValue< T >( handle, value );
		}
	#endregion DriverRenderer calls
	}
}
