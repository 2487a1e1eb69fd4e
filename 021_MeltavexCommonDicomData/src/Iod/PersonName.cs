/*
 * Reads and edits one value of a PN element in place. A value is split on '=' into groups
 * (alphabetic, ideographic, phonetic), and the alphabetic part is split on '^' into family, given,
 * middle, prefix and suffix. Each getter splits the stored string at index, and each setter
 * rebuilds the whole string and writes it back with SetValue, so the element is the only state.
 * When the element has no values yet (VM 0), setters add a new value with empty slots in front, so
 * the text lands in its own position. PersonNameList builds these objects as views over its
 * element.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.ComponentModel;


namespace Meltavex.Common.DicomData.Iod {

	public sealed class PersonName
	{
		/// <summary>
		/// Position of the value within a multi-valued PN element; defaults to the first value.
		/// </summary>
		private int index = 0;

		public int Index
		{
			get { return index; }
			// This setter stores the index without checking it against VM; only the two-argument
			// constructor checks.
			set { this.index = value; }
		}

		Element elmnt = null;

		public PersonName(Element e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// Refuses elements with any VR other than PN, so the '^' and '=' parsing below always
			// runs on name text.
			if (e.VR != VR.PN) throw new ApplicationException("Element must have VR of PN");
			this.elmnt = e;
		}

		public PersonName(Element e, int index)
		{
			if (e == null) throw new ArgumentNullException("e");
			if (e.VR != VR.PN) throw new ApplicationException("Element must have VR of PN");
			// The index must be below VM: with VM 2, indexes 0 and 1 pass and 2 throws. The check
			// does not reject negative numbers.
			if ((index + 1) > e.VM) throw new IndexOutOfRangeException("Invalid Index for Person Name");
			
			this.elmnt = e;
			this.index = index;
		}


		public Element BaseElement
		{
			get { return this.elmnt; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if(value.VR != VR.PN) throw new ApplicationException("Element must have VR of PN");
				this.elmnt = value;
			}
		}


		public string FullName
		{
			get
			{
				// A PN element with no values reads as the empty string from every getter rather
				// than throwing.
				if (elmnt.VM == 0) return "";

				// Returns the text before the first '='. For example "Doe^John=X=Y" gives
				// "Doe^John".
				String[] pn = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'='});
				return pn[0];
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");

				// With no values yet, the new name is added as a new value rather than written at
				// index.
				if (elmnt.VM == 0) 
				{
					elmnt.Add(value);
					return;
				}

				String fn = (String)elmnt.GetValue(this.index);
				String[] pn = fn.Split(new char[]{'='});
				pn[0] = value;

				fn = "";
				int count = 0;
				// Joins the groups again with '=' between them and none after the last. For
				// example "A=B" set to "X" becomes "X=B".
				foreach (String s in pn)
				{
					fn += s;
					// don't add '=' to the end of the name
					if (pn.Length > 1)
						if (++count < pn.Length)
							fn += '=';
				}

				elmnt.SetValue(this.index, fn);
			}
		}

		public string FamilyName
		{
			get
			{
				if (elmnt.VM == 0) return "";

				// Takes the first group, then the first '^' component of it. For example
				// "Doe^John=X" gives "Doe".
				String[] components = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'='})[0].Split(new char[]{'^'});
				return components[0];
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");

				if (elmnt.VM > 0)
				{
					// Strip exisiting family name and replace it with new value
					String[] components = ((String)elmnt.GetValue(
						this.index)).Split(new char[]{'='})[0].Split(new char[]{'^'});
					// Rebuilds the alphabetic part with the new family name followed by the
					// remaining components. For example "Doe^John^Q" set to "Roe" becomes
					// "Roe^John^Q".
					System.Text.StringBuilder sb = new System.Text.StringBuilder(value);
					if (components.Length > 1) sb.Append('^');
					for (int i = 1; i < components.Length; ++i)
					{
						sb.Append(components[i]);
						if ((i+1) < components.Length) sb.Append('^');
					}
					elmnt.SetValue(this.index, sb.ToString());
				} 
				else 
				{
					elmnt.Add(value);
				}
			}
		}

		public string GivenName
		{
			get
			{
				if (elmnt.VM == 0) return "";

				// Splits the whole stored value on '^' and returns component 1, or "" when there
				// are fewer than two. For example "Doe^John" gives "John".
				String[] components = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'^'});

				if (components.Length >= 2)
					return components[1];

				return "";
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");
				if (elmnt.VM > 0)
				{

					String[] components = ((String)elmnt.GetValue(
						this.index)).Split(new char[]{'^'});
					// Keeps component 0, puts the new value in slot 1 and copies slots 2 onward.
					// For example "Doe" set to "Ann" becomes "Doe^Ann".
					System.Text.StringBuilder sb = new System.Text.StringBuilder(components[0]);
					sb.Append('^');
					sb.Append(value);
					if (components.Length > 2) sb.Append('^');
					for (int i = 2; i < components.Length; ++i)
					{
						sb.Append(components[i]);
						if ((i+1) < components.Length) sb.Append('^');
					}
					elmnt.SetValue(this.index, sb.ToString());
				} 
				else 
				{
					// The leading '^' leaves the family slot empty so the value sits in the
					// given-name position.
					elmnt.Add("^" + value);
				}
			}
		}
		
		public string MiddleName
		{
			get
			{
				if (elmnt.VM == 0) return "";

				String[] components = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'^'});
				if (components.Length >= 3)
					return components[2];

				return "";
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");

				if (elmnt.VM > 0)
				{

					String[] components = ((String)elmnt.GetValue(
						this.index)).Split(new char[]{'^'});
					// Missing earlier slots are padded with empty components. For example "Doe"
					// set to "Q" becomes "Doe^^Q".
					System.Text.StringBuilder sb = new System.Text.StringBuilder(components[0]);
					sb.Append('^');
					if (components.Length > 1)
					{
						sb.Append(components[1]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					sb.Append(value);
					if (components.Length > 3) sb.Append('^');
					for (int i = 3; i < components.Length; ++i)
					{
						sb.Append(components[i]);
						if ((i+1) < components.Length) sb.Append('^');
					}
					elmnt.SetValue(this.index, sb.ToString());
				} 
				else 
				{
					elmnt.Add("^^" + value);
				}
			}
		}

		public string Prefix
		{
			get
			{
				if(elmnt.VM == 0) return "";

				String[] components = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'^'});
				if (components.Length >= 4)
					return components[3];

				return "";
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");
				if (elmnt.VM > 0)
				{
					String[] components = ((String)elmnt.GetValue(
						this.index)).Split(new char[]{'^'});
					// Copies family, given and middle, or empty slots where they are missing, then
					// writes the prefix. For example "Doe^John" set to "Dr" becomes
					// "Doe^John^^Dr".
					System.Text.StringBuilder sb = new System.Text.StringBuilder(components[0]);
					sb.Append('^');
					if (components.Length > 1)
					{
						sb.Append(components[1]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					if (components.Length > 2)
					{
						sb.Append(components[2]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					sb.Append(value);
					// After the prefix, only component 4 (the suffix) is carried over.
					if (components.Length > 4)
					{
						sb.Append('^');
						sb.Append(components[4]);
					}
					elmnt.SetValue(this.index, sb.ToString());
				} 
				else 
				{
					elmnt.Add("^^^" + value);
				}
			}
		}

		public string Suffix
		{
			get
			{
				if (elmnt.VM == 0) return "";

				String[] components = ((String)elmnt.GetValue(
					this.index)).Split(new char[]{'^'});
				if (components.Length >= 5)
					return components[4];
				return "";
			}

			set
			{
				if (value == null) throw new ArgumentNullException(" Invalid argument");

				if (elmnt.VM > 0)
				{
					String[] components = ((String)elmnt.GetValue(
						this.index)).Split(new char[]{'^'});
					// Pads up to four components before the suffix. For example "Doe" set to "Jr"
					// becomes "Doe^^^^Jr".
					System.Text.StringBuilder sb = new System.Text.StringBuilder(components[0]);
					sb.Append('^');
					if (components.Length > 1)
					{
						sb.Append(components[1]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					if (components.Length > 2)
					{
						sb.Append(components[2]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					if (components.Length > 3)
					{
						sb.Append(components[3]);
						sb.Append('^');
					}
					else
					{
						sb.Append('^');
					}
					sb.Append(value);
					elmnt.SetValue(this.index, sb.ToString());
				} 
				else 
				{
					elmnt.Add("^^^^" + value);
				}
			}
		}

		public string IdeographicName
		{
			get
			{
				if (elmnt.VM == 0) return "";

				String fn = (String)elmnt.GetValue(
					this.index);
				String[] name = fn.Split(new char[]{'='});

				// The ideographic group is the text after the first '='. It is "" when the value
				// has no '='.
				if (name.Length > 1)
					return name[1];

				return "";
			}

			set
			{
				// An empty element gets an empty value first, so that GetValue at index has a
				// string to split.
				if (elmnt.VM == 0) elmnt.Add("");

				String fn = (String)elmnt.GetValue(this.index);
				String[] name = fn.Split(new char[]{'='});

				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				// If an ideographic group exists, only it is replaced and the groups are rejoined
				// with '='. Otherwise "=value" is appended, so "Doe^John" becomes
				// "Doe^John=value".
				if (name.Length > 1)
				{
					name[1] = value;
					int count = 0;
					foreach(String s in name)
					{
						sb.Append(s);
						if (++count < name.Length)
							sb.Append('=');
					}
					elmnt.SetValue(this.index, sb.ToString());
					return;
				}

				sb.Append(name[0]);
				sb.Append('=');
				sb.Append(value);
				elmnt.SetValue(this.index, sb.ToString());
			}
		}

		public string PhoneticName
		{
			get
			{
				if (elmnt.VM == 0) return "";

				String fn = (String)elmnt.GetValue(this.index);
				String[] name = fn.Split(new char[]{'='});
				if (name.Length >= 3)
					return name[2];

				return "";
			}

			set
			{
				if (elmnt.VM == 0) elmnt.Add("");

				String fn = (String)elmnt.GetValue(
					this.index);
				String[] name = fn.Split(new char[]{'='});

				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				// Three cases depend on how many '=' groups exist: "A=B=C" becomes "A=B=P", "A=B"
				// becomes "A=B=P", and "A" becomes "A==P", where the empty middle group keeps the
				// phonetic name in third position.
				if (name.Length >= 3) // family = sp, given = phonetic
				{
					name[2] = value;
					int count = 0;
					foreach (String s in name)
					{
						sb.Append(s);
						if (++count < name.Length)
							sb.Append('=');
					}
				} 
				else if (name.Length == 2) // family = ideographic, given = sp
				{
					sb.Append(name[0]);
					sb.Append('=');
					sb.Append(name[1]);
					sb.Append('=');
					sb.Append(value);
				}
				else // family = sp
				{
					sb.Append(name[0]);
					sb.Append("==");
					sb.Append(value);
				}

				elmnt.SetValue(this.index, sb.ToString());

			}
		}


		/// <summary>
		/// Returns the raw stored string at index, or null if that value is not a string.
		/// PersonNameList compares names by this text.
		/// </summary>
		public override string ToString()
		{
			return this.elmnt.GetValue(this.index) as String;
		}

	}

}
