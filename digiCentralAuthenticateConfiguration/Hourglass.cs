/*
 * Turns the application-wide wait cursor on at construction and off at Dispose, so a using block
 * around slow work restores the normal cursor even if the work throws.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

public class Hourglass : IDisposable
{

	[DllImport("user32.dll")]
	private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, int lParam);

	private const int WM_SETCURSOR = 0X0020;

	public Hourglass()
	{
		Enabled = true;
	}

	private bool disposedValue;
	protected virtual void Dispose(bool disposing)
	{
		if (!this.disposedValue)
		{
			Enabled = false;
		}
		this.disposedValue = true;
	}
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public bool Enabled
	{
		get
		{
			return Application.UseWaitCursor;
		}
		set
		{
			if (value == Application.UseWaitCursor)
			{
				return;
			}
			Application.UseWaitCursor = value;

			var form = Form.ActiveForm;
			if ((form != null))
			{
				// The handle is read through Invoke on the form's own thread, and WM_SETCURSOR
				// then updates the cursor at once rather than on the next mouse move.
				var hostFormHandle = (IntPtr)form.Invoke(new HandleInvoker(() => form.Handle));
				SendMessage(hostFormHandle, WM_SETCURSOR, hostFormHandle, 1);
			}
		}
	}

	private delegate IntPtr HandleInvoker();
}
