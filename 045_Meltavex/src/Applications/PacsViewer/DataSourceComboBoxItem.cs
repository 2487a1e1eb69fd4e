/*
 * Shows a DataSource as a ComboBoxEx item whose text turns red whenever the source's status is not
 * OK. Refresh re-applies the same rule to the stored context value, so the colour follows a status
 * change only once Refresh is called.
 */
using System.Drawing;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
   internal class DataSourceComboBoxItem : ComboBoxExItem
   {
      #region Constructors and Destructor

      /// <summary>
      /// The source is both the display text and the context value; a null dataSource throws when
      /// SourceName is read.
      /// </summary>
      public DataSourceComboBoxItem(DataSource dataSource)
         : base(dataSource.SourceName, dataSource)
      {
         ForeColor = (dataSource.Status == DataSourceStatus.OK)
            ? DefaultColor
            : Color.Red;
      }

      #endregion

      #region Methods

      public void Refresh()
      {
         var dataSource = contextValue as DataSource;
         if (dataSource == null)
         {
            return;
         }
         if (dataSource.Status == DataSourceStatus.OK)
         {
            ForeColor = DefaultColor;
         }
         else
         {
            ForeColor = Color.Red;
         }
      }

      #endregion
   }
}
