/*
 * Picks and builds the graphics provider the program renders with, trying in turn an override
 * given by the caller, the command line or the registry, then a choice saved in application
 * settings, and finally a fresh benchmark. The benchmark runs each candidate library on its own
 * thread inside a throwaway application domain through a Tester proxy, measuring 2D fill rate and
 * precision. It then persists the winner together with the graphics hardware and driver strings,
 * so the choice is reused until those change. GraphicsFont describes a font by family, size and
 * style, builds and owns its System.Drawing.Font on demand, and raises change notifications per
 * property. Extension helpers map highlight colors to pixel values and DFunc values to DCT matrix
 * and sampler members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Meltavex.PACS.Graphics.Hardware;
using Meltavex.PACS.Graphics.Benchmark;

using Microsoft.Win32;

namespace Meltavex.PACS.Graphics
{
    public static class GraphicsChooser
    {
        // when the saved program info changes, recalculate the benchmark to get 
        // the new best setting
        private static readonly int CurrentBenchmarkVersion = 1;

        /// <summary>
        /// Candidates in preference order, as name plus software flag. ChooseBestLibrary returns
        /// the first tested entry that passes its threshold, so earlier entries win; the last entry
        /// is never benchmarked and serves only as the fallback.
        /// </summary>
        private static Tuple<string, bool>[] LibraryList = new Tuple<string, bool>[]
        {
            Tuple.Create("CalbeTro.Graphics.DirectX9", false),
            Tuple.Create("CalbeTro.Graphics.DirectX11", false),
            Tuple.Create("CalbeTro.Graphics.OpenGL2", false),
            Tuple.Create("CalbeTro.Graphics.DirectX11", true),
            Tuple.Create("CalbeTro.Graphics.OpenGL2", true)

        };

        /// <summary>
        /// Returns the text after the first "=", e.g. "/GraphicsOverride=DirectX11" gives
        /// "DirectX11"; null, blank or "="-less input gives null, and a trailing "=" gives an empty
        /// string, which the caller then skips as blank.
        /// </summary>
        private static string GetValue(string param)
        {
            if (string.IsNullOrWhiteSpace(param))
                return null;

            int Location = param.IndexOf("=");

            if (Location < 0)
                return null;

            return param.Substring(Location + 1);
        }

        /// <summary>
        /// A missing value gives null, and any exception, such as a non-string value failing the
        /// cast or a null key object, is swallowed and also gives null, so a registry problem never
        /// stops provider selection.
        /// </summary>
        private static string RegistryValue(RegistryKey reg, string key)
        {
            try
            {
                return (string)reg.GetValue(key);
            }
            catch (Exception)
            {
                ;
            }
            return null;
        }

        /// <summary>
        /// Returns null only when even the benchmarked choice cannot be constructed; each earlier
        /// stage falls through to the next on failure.
        /// </summary>
        public static IGraphicsProvider ConstructBestGraphicsProvider(string graphicsOverride=null)
        {

            IGraphicsProvider gp;

            // perform saved setting for command-line/registry override or local program override
            foreach (string o in new[] { graphicsOverride,
                GetValue(Environment.GetCommandLineArgs().FirstOrDefault(e => e.Contains("GraphicsOverride"))),
                RegistryValue(System.Windows.Forms.Application.UserAppDataRegistry, "GraphicsOverride")})
            {
                // Sources are tried in order: the parameter, the first command-line argument
                // containing "GraphicsOverride", then the user's registry value of that name.
                // Blank entries are skipped, and the first one that constructs a non-null provider
                // wins, bypassing the saved and benchmarked choice.
                if (!string.IsNullOrWhiteSpace(o))
                {
                    bool Software = false;
                    string libName = o;
                    // A trailing "--" selects the software variant, e.g. "OpenGL2--" gives
                    // "CalbeTro.Graphics.OpenGL2" with Software true. Every "--" in the value is
                    // removed, not only the trailing one.
                    if (o.EndsWith("--"))
                    {
                        Software = true;
                        libName = o.Replace("--", "");
                    }

                    // Only the suffix is supplied by the override, so "DirectX11" becomes
                    // "CalbeTro.Graphics.DirectX11"; a value that already holds the full name
                    // would get the prefix twice.
                    var Lib = new RendererLibrary() { Name = "CalbeTro.Graphics." + libName, Software = Software };

                    Console.WriteLine("Attempting to use override GraphicsProvider: {0}  sw: {1}", Lib.Name, Lib.Software);

                    // Construction errors are logged and the next override source is tried, rather
                    // than ending startup.
                    try
                    {
                        gp = Lib.ConstructGraphicsProvider();
                        if (gp != null)
                            return gp;

                        Console.WriteLine("Unable to constuct override GraphicsProvider: {0}  sw: {1}", Lib.Name, Lib.Software);

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Unable to constuct override GraphicsProvider: {0}  sw: {1}", Lib.Name, Lib.Software);
                        Console.WriteLine(e.ToString());
                    }
                }
            }

            // get graphics card info
            var graphicsSettings = Computer.FromRuntime(false, false);

            // identify graphics hardware and drivers
            string hwString = string.Join(", ",
                graphicsSettings.GraphicsCards.OrderBy(e => e.Id).Select(e => e.Name)
                );
            // Both strings are ordered by card Id, so the same set of cards always yields the same
            // text; e.g. cards with Id 1 "X" and Id 0 "Y" give "Y, X". Any change in cards or
            // driver versions makes the saved-setting check below fail and reruns the benchmark.
            string driverString = string.Join(", ",
                graphicsSettings.GraphicsCards.OrderBy(e => e.Id).Select(e => e.DriverVersion)
                );

            // Zero is treated as no settings saved under this application version; Upgrade pulls
            // values from a previous version if there are any, and the checks below then see the
            // migrated values.
            if (Settings.Default.BenchmarkVersion == 0)
            {
                // this is a POSSIBLE upgrade version.  It doesn't mean one has been found or not
                Console.WriteLine("Attempting to upgrade GraphicsProvider settings");

                Settings.Default.Upgrade();
            }


            // Now check saved benchmark setting against currently installed setting
            // to determine if we need to recalculate the best setting
            if ((Settings.Default.BenchmarkVersion >= CurrentBenchmarkVersion) &&
                (Settings.Default.GraphicsCards == hwString) &&
                (Settings.Default.GraphicsDrivers == driverString))
            {
                // Reached only when version, hardware and driver strings all match; a failure here
                // falls through to a fresh benchmark instead of returning null.
                var lib = new RendererLibrary() { Name = Settings.Default.RendererName, Software = Settings.Default.RendererIsSoftware };

                Console.WriteLine("Attempting to use saved GraphicsProvider settings: {0}  sw: {1}", lib.Name, lib.Software);

                try 
                {                  
                    gp = lib.ConstructGraphicsProvider();
                    if (gp != null)
                        return gp;

                    Console.WriteLine("Unable to constuct previous GraphicsProvider: {0}  sw: {1}", lib.Name, lib.Software);

                  
                }
                catch (Exception e)
                {
                    Console.WriteLine("Unable to constuct previous GraphicsProvider: {0}  sw: {1}", lib.Name, lib.Software);
                    Console.WriteLine(e.ToString());
                }
            }


            // configuration changed, recompute & persist!
            Console.WriteLine("Running benchmark to find best GraphicsProvider");
            // Reached on first run, after a hardware or driver change, or when the saved choice
            // failed; ChooseBestLibrary always returns a library, if only the fallback.
            RendererLibrary library = ChooseBestLibrary();

            Console.WriteLine("Attempting to construct GraphicsProvider: {0}, sw: {1}", library.Name, library.Software);
            gp = library.ConstructGraphicsProvider();
            // Nothing is saved on this path, so the next start runs the benchmark again.
            if (gp == null)
            {
                Console.WriteLine("Unable to constuct best GraphicsProvider: {0}  sw: {1}", library.Name, library.Software);
                return null;
            }

            Console.WriteLine("Saving GraphicsProvidersettings");
            // Settings are persisted only after the chosen provider was built, recording the
            // hardware and driver strings the check above compares against.
            Settings.Default.BenchmarkRan = DateTime.Now;
            Settings.Default.BenchmarkVersion = CurrentBenchmarkVersion;
            Settings.Default.GraphicsCards = hwString;
            Settings.Default.GraphicsDrivers = driverString;
            Settings.Default.RendererName = library.Name;
            Settings.Default.RendererIsSoftware = library.Software;

            Settings.Default.Save();

            return gp;
        }

        /// <summary>
        /// Tests run one at a time, since each thread is joined before the next starts.
        /// </summary>
        public static RendererLibrary ChooseBestLibrary()
        {
            List<GraphicsTest> tests = new List<GraphicsTest>();

            // The bound stops one short of the end, so the last list entry is never benchmarked.
            for (int i = 0; i < LibraryList.Length - 1; i++)
            {
                var t = LibraryList[i];

                var gt = new GraphicsTest(t.Item1, t.Item2);

                var c = new System.Threading.Thread(gt.ThreadStart);
                c.Start();
                // Join returns false when the test is still running after 3 seconds, and the
                // thread is then aborted. Summary is assigned only when Tester.Run returns, so a
                // test cut off before that leaves it null and it is skipped below.
                var Kill = ! c.Join(TimeSpan.FromSeconds(3));
                if (Kill)
                {
                    Console.WriteLine("killing thread");
                    c.Abort();
                }
                                
                Console.WriteLine(gt.ToString());
                // The first candidate with fill rate above 0.01 and exactly 16 precision bits is
                // accepted at once, so list order decides: if DirectX9 measures 0.5, it is chosen
                // even if DirectX11 would have measured 2.0, because DirectX11 never runs.
                if (gt.Summary != null && gt.Summary.FillRate2D > 0.01 && gt.Summary.PrecisionBits == 16)
                    return new RendererLibrary() { Name = gt.Name, Software = gt.Software };

                tests.Add(gt);
            }

            // Only reached when no candidate passed the early test, so competitors here have 16
            // bits and a fill rate above 0 but at most 0.01; e.g. 0.004 beats 0.002.
            var best = tests.Where(r => r.Summary != null && r.Summary.PrecisionBits == 16 && r.Summary.FillRate2D > 0)
                .OrderByDescending(r => r.Summary.FillRate2D).FirstOrDefault();

            if (best != null)
                return new RendererLibrary() { Name = best.Name, Software = best.Software };

            // Untested fallback when no candidate produced a usable summary.
            return new RendererLibrary() { Name = LibraryList.Last().Item1, Software = LibraryList.Last().Item2 };
        }
    }


    
      /// <summary>
      /// Holds one candidate's name, software flag and measured summary; ThreadStart is the thread
      /// body, and ChooseBestLibrary reads Summary after Join.
      /// </summary>
      public class GraphicsTest
    {
        string LibName;
        bool LibSoftware;
        Benchmark.BenchmarkSummary mSummary;

        public string Name => LibName;
        public bool Software => LibSoftware;
        public Benchmark.BenchmarkSummary Summary => mSummary;

        public GraphicsTest(string name, bool software=false)
        {
            LibName = name;
            LibSoftware = software; 
        }

        public void ThreadStart()
        {
            // Each test gets its own application domain named after the library, so assemblies the
            // renderer loads are released by the Unload in finally.
            AppDomain ad = AppDomain.CreateDomain(LibName);
                        
            try
            {
                // Tester derives from MarshalByRefObject, so the unwrapped object is a proxy and
                // Run executes inside ad; the type is looked up in the executing assembly, which
                // declares it.
                Tester test = (Tester)ad.CreateInstanceAndUnwrap(System.Reflection.Assembly.GetExecutingAssembly().FullName,
                    typeof(Tester).FullName);

                mSummary = test.Run(LibName, LibSoftware);

            }
            catch(Exception e)
            {
                // Errors are logged and swallowed; Summary then stays null and the candidate is
                // excluded from selection.
                Console.WriteLine(e.ToString());
            }
            finally
            {
                AppDomain.Unload(ad);
            }
        }

        public override string ToString()
        {
            // E.g. "name (software)  2D Fillrate: 1.5  Precision: 16"; both values read "(null)"
            // when no summary exists.
            return string.Format("{0} {1}  2D Fillrate: {2}  Precision: {3}", LibName, LibSoftware ? "(software)" : "",
                mSummary == null ? "(null)" : mSummary.FillRate2D.ToString(),
                mSummary == null ? "(null)" : mSummary.PrecisionBits.ToString());
        }
    }

    public class Tester : MarshalByRefObject
    {
        /// <summary>
        /// Runs the fill-rate test, then the precision test, both recording into the same summary
        /// and stage objects. When no provider can be built, the summary is returned as freshly
        /// constructed, and the caller's FillRate2D and PrecisionBits checks decide. The provider
        /// is disposed by the using block before returning.
        /// </summary>
        public Benchmark.BenchmarkSummary Run(string name, bool software=false)
        {
            var graphicsSettings = Hardware.Computer.FromRuntime(false, false);

            var summary = new Benchmark.BenchmarkSummary();
            var somestage = new Benchmark.BenchmarkStageRun();

            using (var gp = Hardware.RendererLibrary.ConstructGraphicsProvider(name, software))
            {
                if (gp != null)
                {
                    var fillRateTest = new Benchmark.Test2DFillrate();
                    fillRateTest.Initialize(gp, IntPtr.Zero, new Benchmark.BenchmarkProgressTracker());
                    fillRateTest.Run(summary, somestage);

                    var precisionTest = new Benchmark.TestPrecision();
                    precisionTest.Initialize(gp, IntPtr.Zero, new Benchmark.BenchmarkProgressTracker());
                    precisionTest.Run(summary, somestage);
                }

            }

            return summary;
        }
    }

    /// <summary>
    /// Only FamilyName, Size and Style are written as XML attributes; everything else is derived
    /// from them. Every change passes through SetFamily, SetSize or SetStyle, each of which drops
    /// the cached font and raises its own PropertyChanged name, while the public setters add a
    /// "Font" notification on top.
    /// </summary>
    [Serializable()]
    public class GraphicsFont : DisposableBase, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string p)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(p));
        }

        /// <summary>
        /// Releases the cached font if this object built it, before the base class disposal.
        /// </summary>
        protected override void DisposeManaged()
        {
            RevertToDefault();
            base.DisposeManaged();
        }

        /// <summary>
        /// Disposes only a font the getter created; one passed in through the Font setter, or the
        /// initial DefaultFont, is left to its owner. Clearing _font makes the next getter call
        /// rebuild from the stored values.
        /// </summary>
        void RevertToDefault()
        {
            if (_font != null && _disposeFont)
                _font.Dispose();

            _font = null;
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Drawing.Font Font
        {
            get
            {
                // Lazily builds from the current family, size and style and marks the result as
                // owned.
                if (_font == null)
                {
                    _disposeFont = true;
                    _font = new System.Drawing.Font(_family, _size, _style);
                }

                return _font;
            }
            set
            {
                if (_font != value)
                {
                    // Releases any owned cached font before taking the new one.
                    RevertToDefault();

                    // A null font means the Windows Forms default font.
                    var n = (value == null) ? System.Windows.Forms.Control.DefaultFont : value;

                    _disposeFont = false;
                    _font = n;

                    // The single | makes all three setters run even after one returns true. Any of
                    // them that changes a value calls RevertToDefault, which clears _font again,
                    // so the getter later builds an owned copy from the same values; the passed
                    // instance stays cached only when family, size and style already matched.
                    if (SetFamily(n.FontFamily) | SetSize(n.Size) | SetStyle(n.Style))
                    {
                        NotifyPropertyChanged("Font");
                    }
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Drawing.FontFamily FontFamily
        {
            get
            {
                return _family;
            }
            set
            {
                // A null value resets the family to the default font's family.
                if ((value == null) ? SetFamily(System.Windows.Forms.Control.DefaultFont.FontFamily) : SetFamily(value))
                {
                    NotifyPropertyChanged("Font");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("name")]
        public string FamilyName
        {
            get
            {
                return _family.Name;
            }
            set
            {
                // The name is resolved through a new FontFamily, so the XML value must name a
                // family installed on the machine.
                FontFamily = new System.Drawing.FontFamily(value);
            }
        }

        [System.Xml.Serialization.XmlAttribute("size")]
        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                // Sizes compare by exact float equality, so any different value rebuilds the font.
                if (SetSize(value))
                {
                    NotifyPropertyChanged("Font");
                }
            }
        }

        [System.Xml.Serialization.XmlAttribute("style")]
        public System.Drawing.FontStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                if (SetStyle(value))
                {
                    NotifyPropertyChanged("Font");
                }
            }
        }

        /// <summary>
        /// The four flag properties read and write single bits of Style; setting one goes through
        /// SetStyle(e, bool) and then the Style setter, so a real change raises the flag's own
        /// name, "Style" and "Font".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Bold
        {
            get
            {
                return HasStyle(System.Drawing.FontStyle.Bold);
            }
            set
            {
                SetStyle(System.Drawing.FontStyle.Bold, value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Italic
        {
            get
            {
                return HasStyle(System.Drawing.FontStyle.Italic);
            }
            set
            {
                SetStyle(System.Drawing.FontStyle.Italic, value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Strikeout
        {
            get
            {
                return HasStyle(System.Drawing.FontStyle.Strikeout);
            }
            set
            {
                SetStyle(System.Drawing.FontStyle.Strikeout, value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Underline
        {
            get
            {
                return HasStyle(System.Drawing.FontStyle.Underline);
            }
            set
            {
                SetStyle(System.Drawing.FontStyle.Underline, value);
            }
        }

        /// <summary>
        /// Returns true only on a real change, so callers know to add a "Font" notification; the
        /// same holds for SetSize and SetStyle.
        /// </summary>
        bool SetFamily(System.Drawing.FontFamily n)
        {
            if (_family != n)
            {
                _family = n;

                RevertToDefault();

                NotifyPropertyChanged("FontFamily");

                return true;
            }

            return false;
        }

        bool SetSize(float n)
        {
            if (_size != n)
            {
                _size = n;

                RevertToDefault();

                NotifyPropertyChanged("Size");

                return true;
            }

            return false;
        }

        /// <summary>
        /// After storing the new value, notifies each of the four flag properties whose bit
        /// flipped, then "Style".
        /// </summary>
        bool SetStyle(System.Drawing.FontStyle n)
        {
            if (_style != n)
            {
                var previous = _style;

                _style = n;

                RevertToDefault();

                if (SetStyleBit(_style, previous, System.Drawing.FontStyle.Bold))
                    NotifyPropertyChanged("Bold");

                if (SetStyleBit(_style, previous, System.Drawing.FontStyle.Italic))
                    NotifyPropertyChanged("Italic");

                if (SetStyleBit(_style, previous, System.Drawing.FontStyle.Strikeout))
                    NotifyPropertyChanged("Strikeout");

                if (SetStyleBit(_style, previous, System.Drawing.FontStyle.Underline))
                    NotifyPropertyChanged("Underline");

                NotifyPropertyChanged("Style");

                return true;
            }

            return false;
        }

        /// <summary>
        /// XOR of old and new isolates the changed bits; e.g. previous Bold and new Bold|Italic
        /// give Italic, so the Italic test is true and the Bold test false.
        /// </summary>
        bool SetStyleBit(System.Drawing.FontStyle n, System.Drawing.FontStyle p, System.Drawing.FontStyle b)
        {
            return ((n ^ p) & b) != 0;
        }

        bool HasStyle(System.Drawing.FontStyle e)
        {
            return _style.HasFlag(e);
        }

        /// <summary>
        /// Writes only when the bit differs, so a redundant assignment raises nothing; e.g. Italic
        /// true on a Bold style yields Bold|Italic.
        /// </summary>
        void SetStyle(System.Drawing.FontStyle e, bool n)
        {
            if (HasStyle(e) != n)
            {
                if (n) Style |= e;
                else Style &= ~e;
            }
        }

        /// <summary>
        /// Starts as the shared DefaultFont with _disposeFont false, so it is never disposed here;
        /// the first change to family, size or style replaces it.
        /// </summary>
        System.Drawing.Font _font = System.Windows.Forms.Control.DefaultFont;

        System.Drawing.FontFamily _family = System.Windows.Forms.Control.DefaultFont.FontFamily;

        float _size = System.Windows.Forms.Control.DefaultFont.Size;

        System.Drawing.FontStyle _style = System.Windows.Forms.Control.DefaultFont.Style;

        /// <summary>
        /// True only when _font was created by the Font getter.
        /// </summary>
        bool _disposeFont;
    }

	

	public static class HighlightColorExtensions
	{
		/// <summary>
		/// Each named color maps to the same-named PixelValue; Clip and any unlisted value map to
		/// Black.
		/// </summary>
		public static PixelValue ToPixelValue(this HighlightColor c)
		{
			switch (c)
			{
			case HighlightColor.Red:
				return PixelValue.Red;
			case HighlightColor.Green:
				return PixelValue.Green;
			case HighlightColor.Blue:
				return PixelValue.Blue;
			case HighlightColor.Cyan:
				return PixelValue.Cyan;
			case HighlightColor.Yellow:
				return PixelValue.Yellow;
			case HighlightColor.Magenta:
				return PixelValue.Magenta;
			case HighlightColor.White:
				return PixelValue.White;
			case HighlightColor.Clip:
			default:
				return PixelValue.Black;
			}
		}
	}

	public static class DFuncExtensions
	{
		/// <summary>
		/// GetSampler lists the same eight DFunc values in the same order; a new DFunc value needs
		/// a case in both, or the default branch throws.
		/// </summary>
		public static DCT.DCTMatrix GetMatrix(this DFunc func)
		{
			switch (func)
			{
			case DFunc.DCT1f:
				return new DCT.DCTMatrix(DCT.DCTMatrix1f);
			case DFunc.DCT1n:
				return new DCT.DCTMatrix(DCT.DCTMatrix1n);
			case DFunc.DCT2f:
				return new DCT.DCTMatrix(DCT.DCTMatrix2f);
			case DFunc.DCT2n:
				return new DCT.DCTMatrix(DCT.DCTMatrix2n);
			case DFunc.DCT3f:
				return new DCT.DCTMatrix(DCT.DCTMatrix3f);
			case DFunc.DCT3n:
				return new DCT.DCTMatrix(DCT.DCTMatrix3n);
			case DFunc.DCT4f:
				return new DCT.DCTMatrix(DCT.DCTMatrix4f);
			case DFunc.DCT4n:
				return new DCT.DCTMatrix(DCT.DCTMatrix4n);
			default:
				throw new System.Exception("Unknown enum: " + func.ToString());
			}
		}

		public static DCT.DCTSample GetSampler(this DFunc func)
		{
			switch (func)
			{
			case DFunc.DCT1f:
				return new DCT.DCTSample(DCT.DCTSample1f);
			case DFunc.DCT1n:
				return new DCT.DCTSample(DCT.DCTSample1n);
			case DFunc.DCT2f:
				return new DCT.DCTSample(DCT.DCTSample2f);
			case DFunc.DCT2n:
				return new DCT.DCTSample(DCT.DCTSample2n);
			case DFunc.DCT3f:
				return new DCT.DCTSample(DCT.DCTSample3f);
			case DFunc.DCT3n:
				return new DCT.DCTSample(DCT.DCTSample3n);
			case DFunc.DCT4f:
				return new DCT.DCTSample(DCT.DCTSample4f);
			case DFunc.DCT4n:
				return new DCT.DCTSample(DCT.DCTSample4n);
			default:
				throw new System.Exception("Unknown enum: " + func.ToString());
			}
		}

		/// <summary>
		/// True only for the four values whose names end in "f"; the "n" values and any other
		/// values give false.
		/// </summary>
		public static bool IsFormal(this DFunc func)
		{
			return func == DFunc.DCT1f
				|| func == DFunc.DCT2f
				|| func == DFunc.DCT3f
				|| func == DFunc.DCT4f;
		}
	}
}
