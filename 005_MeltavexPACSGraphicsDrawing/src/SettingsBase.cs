/*
 * Common base for settings objects. Each instance owns a ChangeSignal, lists its user-facing
 * public fields through reflection, and clones itself shallowly while giving the copy a signal of
 * its own. Members marked XmlIgnore stay out of serialized XML.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public abstract class SettingsBase : SerializingBase, IChangeSignalOwner, ICloneable
    {
        protected ChangeSignal _changeSignal;
        public SettingsBase()
        {
            _changeSignal = new ChangeSignal(this);
        }

        [XmlIgnore]
        public ChangeSignal ChangeSignal
        {
            get { return _changeSignal; }
        }

        [XmlIgnore]
        public FieldInfo[] SettingFields
        {
            get
            {
                //Get all the settings fields
                return GetType().GetFields().Where(f =>
                {
                    // Fields without a VisibilityAttribute count as visible; only fields marked
                    // Visible = false are dropped, and properties are never listed.
                    object att = f.GetCustomAttributes(typeof(VisibilityAttribute), false).FirstOrDefault();
                    return att == null ? true : (att as VisibilityAttribute).Visible;
                }
                ).ToArray();
            }
        }

        [XmlIgnore]
        public int NumSettings
        {
            get
            {
                // Runs the reflection query again on every call.
                return SettingFields.Length;
            }
        }

        [XmlIgnore]
        public DrawStage DrawStage
        {
            get { return DrawStage.Stage1_PreImage; }
        }

        [XmlIgnore]
        public DrawType DrawType
        {
            get
            {
                return DrawType.GroupAll;
            }
        }
        public object Clone()
        {
            SettingsBase toRet = this.MemberwiseClone() as SettingsBase;
            // MemberwiseClone copies the reference to the original's signal, so the clone is given
            // a new one that it owns.
            toRet._changeSignal = new ChangeSignal(toRet);
            return toRet;
        }
    }
}
