/*
 * Carries one Windows Forms Message to event subscribers. The message is fixed when the arguments
 * are built and cannot be replaced afterwards.
 */
using System;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
  /// <summary>
  /// Represents a custom event used to inform subscribers about Windows messages sent to this application.
  /// </summary>
  internal class MessageReceivedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MessageReceivedEventArgs"/> class with the specified <see cref="T:System.Windows.Forms.Message"/>.
    /// </summary>
    /// <param name="message">The <see cref="T:System.Windows.Forms.Message"/> received.</param>
    public MessageReceivedEventArgs(Message message)
    {
      // Message is a struct, so the property holds its own copy of the value passed in.
      Message = message;
    }

    /// <summary>
    /// Gets or sets the Windows message received.
    /// </summary>
    /// <value>The message received.</value>
    public Message Message { get; private set; }
  }
}
