/*
 * Signature for handlers of events raised with a ProgressEventArgs argument.
 */
namespace digiCentral
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
