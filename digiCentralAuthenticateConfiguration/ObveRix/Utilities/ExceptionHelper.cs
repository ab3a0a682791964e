/*
 * Shows an exception in a message box, owned by the active form when there is one and otherwise
 * captioned with the application title; ShowExceptionInfo uses the information symbol and discards
 * the result.
 */
using System;
using System.Windows.Forms;
using Valnenix.MessageBox;

namespace ObveRix.Utilities
{
	internal sealed class ExceptionHelper
	{

		public static ExceptionMessageBoxDialogResult ShowException(Exception ex)
		{
			// Unwraps one level so the user sees the error thrown inside a reflected call.
			if (ex is System.Reflection.TargetInvocationException)
			{
				ex = ex.InnerException;
			}

			Application.UseWaitCursor = false;
			var dialog = new ExceptionMessageBox(ex);

			Form f = Form.ActiveForm;
			if (f == null)
			{
				dialog.Caption = ApplicationInfo.Title;
				return dialog.Show();
			}
			else
			{
				return dialog.Show(f);
			}
		}

		public static void ShowExceptionInfo(Exception ex)
		{
			var dialog = new ExceptionMessageBox(ex);
			dialog.Symbol = ExceptionMessageBoxSymbol.Information;

			Form f = Form.ActiveForm;
			if (f == null)
			{
				dialog.Caption = ApplicationInfo.Title;
				dialog.Show();
			}
			else
			{
				dialog.Show(f);
			}
		}

	}
}
