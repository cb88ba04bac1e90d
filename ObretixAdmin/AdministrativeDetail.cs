/*
 * Holds one fixed name/value pair shown as a detail row, with a horizontal alignment for its
 * column. The two-argument constructor defaults the alignment to Left. Value is virtual, so a
 * subclass can compute the text instead of returning the stored one.
 */
using System.Windows.Forms;

namespace Alvono.Obretix.AdministrationApplication
{
	public class AdministrativeDetail : IAdministrativeDetail
	{
		private string name;
		private string value;
		private HorizontalAlignment align;

		public AdministrativeDetail(string name, string value, HorizontalAlignment align)
		{
			this.name = name;
			this.value = value;
			this.align = align;
		}

		public AdministrativeDetail(string name, string value):this(name, value ,HorizontalAlignment.Left)
		{
		}

		#region IAdministrativeDetail Members

		public string Name
		{
			get
			{
				return name;
			}
		}

		public virtual string Value
		{
			get
			{
				return value;
			}

		}

		public HorizontalAlignment Align
		{
			get
			{
				return align;
			}
		}
		#endregion
	}
}
