/*
 * Builds IOD wrappers over a loaded DICOM file. A private Unity container creates each wrapper,
 * which is then pointed at the file's whole data set or at one element looked up by tag. Both
 * methods swallow every exception and return default(T) instead.
 */
using Microsoft.Practices.Unity;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Common.DicomData.VrDictionary;

internal sealed class DicomIodFactory
{
    #region Fields

    private IUnityContainer _container;

    #endregion
    #region Properties

    private IUnityContainer Container
    {
        get { return _container; }
        set { _container = value; }
    }

    #endregion
    #region Initialization

    public DicomIodFactory()
    {
        Container = new UnityContainer();
    }

    #endregion
    #region Methods

    public T LoadIod<T>(DicomFile file)
        where T : IODLegacy
    {
        // Stays default(T) when the file is null, when Resolve yields nothing, or when any step
        // throws.
        T iod = default(T);

        try
        {
            if (file != null)
            {
                iod = Container.Resolve<T>();
                if (iod != null)
                {
                    iod.BaseElementList = file.DataSet;
                    iod.Owned = false;
                }
            }
        }
        catch
        {
        }

        return iod;
    }


    public T LoadSqIod<T>(DicomFile file, Tags tag)
        where T : SQIOD
    {
        T iod = default(T);

        try
        {
            // A null file throws here and is caught, so LoadSqIod also returns default(T). A tag
            // for which Get returns null gives default(T) as well.
            Element element = file.DataSet.Get(tag);
            if (element != null)
            {
                iod = Container.Resolve<T>();
                if (iod != null)
                {
                    iod.BaseElement = element;
                    iod.Owned = false;
                }
            }
        }
        catch
        {
        }

        return iod;
    }

    #endregion
}
