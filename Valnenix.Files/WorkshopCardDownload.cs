namespace Valnenix.Files
{
    using Valnenix.System;

    /// <summary>
    /// Mis à jour lors d'une extraction pour les extractions en mode test ou en workshop.
    /// </summary>
    public class WorkshopCardDownload : DataModel
    {
        /// <summary>Nombre de calibrations depuis le téléchargement.</summary>
        public ushort NoOfCalibrationsSinceDownload;

        internal WorkshopCardDownload(byte[] data)
            : base(data)
        {
            NoOfCalibrationsSinceDownload = ByteArray.ToUInt16(data, 0);
        }
    }
}
