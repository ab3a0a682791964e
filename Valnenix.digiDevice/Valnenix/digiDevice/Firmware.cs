/*
 * Declares bit flags that name kinds of firmware content; each kind is a distinct bit of one byte,
 * so kinds combine with bitwise OR.
 */
using System;
using System.Management;
using System.Windows.Forms;
using System.Drawing;

using Microsoft.Win32;

using Valnenix.System;
using Valnenix.Files;

#region Using directives

#endregion

namespace Valnenix.digiDevice
{
	internal sealed class Firmware
	{		
		[FlagsAttribute]
		internal enum Contents : byte
		{
			Code			= 0x01,
			Strings			= 0x02,
			DisplaySplash	= 0x04,
			Font			= 0x08,
		}
	}
}
