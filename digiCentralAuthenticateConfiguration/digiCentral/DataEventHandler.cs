/*
 * Signature for handlers of events raised with a DataEventArgs argument.
 */
namespace digiCentral
{
    public delegate void DataEventHandler(object sender, DataEventArgs e);

}
