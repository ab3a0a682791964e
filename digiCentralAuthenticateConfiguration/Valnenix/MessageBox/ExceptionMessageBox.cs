/*
 * A message box for exceptions: shows the exception's message under an error or information
 * symbol, lists the messages of its inner exceptions below it, and offers the buttons asked for.
 * Show returns the button the user chose.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Valnenix.MessageBox
{
	/// <summary>
	/// AbortIgnore makes CreateForm add Abort and then Ignore; OK adds a single OK button.
	/// </summary>
	public enum ExceptionMessageBoxButtons
	{
		OK,
		AbortIgnore
	}

	/// <summary>
	/// None is returned for any form result other than OK, Abort or Ignore.
	/// </summary>
	public enum ExceptionMessageBoxDialogResult
	{
		None,
		OK,
		Abort,
		Ignore
	}

	public enum ExceptionMessageBoxSymbol
	{
		Error,
		Information
	}

	public class ExceptionMessageBox
	{

		private readonly Exception exception;
		private readonly ExceptionMessageBoxButtons buttons;

		public string Caption { get; set; }
		public ExceptionMessageBoxSymbol Symbol { get; set; }

		public ExceptionMessageBox(Exception exception) : this(exception, ExceptionMessageBoxButtons.OK)
		{
		}

		public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons)
		{
			this.exception = exception;
			this.buttons = buttons;
			// Symbol and Caption are read only when Show builds the form, so they can still be
			// changed after construction.
			Symbol = ExceptionMessageBoxSymbol.Error;
		}

		public ExceptionMessageBoxDialogResult Show()
		{
			return Show(null);
		}

		public ExceptionMessageBoxDialogResult Show(IWin32Window owner)
		{
			// A modal form is not disposed when it closes, so the using block releases it and its
			// controls after the result is read.
			using (Form form = CreateForm(owner))
			{
				DialogResult result = form.ShowDialog(owner);
				// CreateForm always adds at least one button and sets it as CancelButton, so the
				// cast finds the last button: Ignore for AbortIgnore, otherwise OK.
				if (result == DialogResult.Cancel)
				{
					// Closed by Escape or the close box: take the dismissing button's answer.
					result = ((Button)form.CancelButton).DialogResult;
				}
				switch (result)
				{
					case DialogResult.OK:
						return ExceptionMessageBoxDialogResult.OK;
					case DialogResult.Abort:
						return ExceptionMessageBoxDialogResult.Abort;
					case DialogResult.Ignore:
						return ExceptionMessageBoxDialogResult.Ignore;
					default:
						return ExceptionMessageBoxDialogResult.None;
				}
			}
		}

		private Form CreateForm(IWin32Window owner)
		{
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			// Without an owner the box gets its own taskbar entry and is centred on the screen;
			// with an owner it is centred on the owner.
			form.ShowInTaskbar = owner == null;
			form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			form.Font = SystemFonts.MessageBoxFont;
			// Caption comes first, then the owning form's title, then the product name.
			form.Text = Caption ?? (owner is Form ? ((Form)owner).Text : Application.ProductName);

			// Symbol and message
			Icon icon = Symbol == ExceptionMessageBoxSymbol.Information ? SystemIcons.Information : SystemIcons.Error;
			PictureBox picture = new PictureBox();
			picture.Image = icon.ToBitmap();
			picture.SizeMode = PictureBoxSizeMode.CenterImage;
			picture.SetBounds(12, 12, 40, 40);
			form.Controls.Add(picture);

			string message = exception == null ? string.Empty : exception.Message;
			Size textSize = TextRenderer.MeasureText(message, form.Font, new Size(380, 0), TextFormatFlags.WordBreak);
			Label label = new Label();
			label.Text = message;
			// The label is at least 40 pixels high, the height of the icon box, and grows with the
			// text measured at a 380-pixel wrap width plus 8.
			label.SetBounds(64, 12, 384, Math.Max(40, textSize.Height + 8));
			form.Controls.Add(label);
			int top = label.Bottom + 8;

			// Inner exceptions, outermost first
			StringBuilder inner = new StringBuilder();
			// A null exception gives an empty message and no list of inner exceptions.
			for (Exception ex = exception == null ? null : exception.InnerException; ex != null; ex = ex.InnerException)
			{
				inner.AppendLine(ex.GetType().Name + ": " + ex.Message);
			}
			if (inner.Length > 0)
			{
				TextBox textBox = new TextBox();
				textBox.Multiline = true;
				textBox.ReadOnly = true;
				textBox.TabStop = false;
				textBox.ScrollBars = ScrollBars.Vertical;
				textBox.Text = inner.ToString().TrimEnd();
				textBox.SetBounds(12, top, 436, 96);
				form.Controls.Add(textBox);
				top = textBox.Bottom + 8;
			}

			// Buttons, right-aligned
			DialogResult[] results = buttons == ExceptionMessageBoxButtons.AbortIgnore
				? new DialogResult[] { DialogResult.Abort, DialogResult.Ignore }
				: new DialogResult[] { DialogResult.OK };
			// The buttons end at 448, the right edge of the content, each 75 wide on an 81-pixel
			// step; one button starts at 448 - 81 + 6 = 373 and two start at 292 and 373.
			int left = 448 - results.Length * 81 + 6;
			foreach (DialogResult result in results)
			{
				Button button = new Button();
				button.Text = result.ToString();
				button.DialogResult = result;
				button.SetBounds(left, top + 4, 75, 23);
				form.Controls.Add(button);
				left += 81;
				if (form.AcceptButton == null)
				{
					form.AcceptButton = button;
				}
				// Each pass overwrites CancelButton, so the last button answers Escape and the
				// close box, while AcceptButton keeps the first for Enter.
				form.CancelButton = button;
			}

			// The buttons sit at top + 4 and are 23 high, which leaves a 12-pixel bottom margin.
			form.ClientSize = new Size(460, top + 39);
			return form;
		}

	}
}
