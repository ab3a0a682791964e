/*
 * Applies 8.25-point Tahoma, falling back to Microsoft Sans Serif and then the generic sans serif,
 * to every control in a collection and its descendants, keeping each control's own style.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
	internal sealed class FontHelper
	{

		public static void UseStandardFont(Control.ControlCollection cc)
		{
			FontFamily family;
			if (FontFamilyExists("Tahoma"))
			{
				family = new FontFamily("Tahoma");
			}
			else if (FontFamilyExists("Microsoft Sans Serif"))
			{
				family = new FontFamily("Microsoft Sans Serif");
			}
			else
			{
				family = FontFamily.GenericSansSerif;
			}

			using (var f = new Font(family, 8.25f, GraphicsUnit.Point))
			{
				foreach (Control cntrl in cc)
				{
					// Each control gets its own Font copy, so disposing f afterwards doesn't
					// affect it.
					cntrl.Font = new Font(f, cntrl.Font.Style);
					UseStandardFont(cntrl.Controls);
				}
			}
		}

		private static bool FontFamilyExists(string name)
		{
			bool exists = true;
			try
			{
				new FontFamily(name);
			}
			catch
			{
				exists = false;
			}
			return exists;
		}

	}
}
