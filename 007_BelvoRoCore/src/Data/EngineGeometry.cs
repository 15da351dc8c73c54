using System;

namespace BelvoRo.Core.Data
{
    /// <summary>
    /// Slider-crank geometry of one cylinder. Lengths keep the unit they are given in, and the
    /// volumes are in that unit cubed.
    /// </summary>
    public sealed class EngineGeometry
    {
        #region Properties

        public double Bore { get; private set; }

        public double Stroke { get; private set; }

        public double ConnectingRod { get; private set; }

        public double CompressionRatio { get; private set; }

        /// <summary>
        /// Ratio of the connecting rod length to the crank radius (half the stroke).
        /// </summary>
        public double R
        {
            get { return ConnectingRod / (Stroke / 2.0); }
        }

        /// <summary>
        /// Displaced (swept) volume: piston area times stroke.
        /// </summary>
        public double Vd
        {
            get { return Math.PI / 4.0 * Bore * Bore * Stroke; }
        }

        /// <summary>
        /// Clearance volume, from the compression ratio (Vd + Vc) / Vc.
        /// </summary>
        public double Vc
        {
            get { return Vd / (CompressionRatio - 1.0); }
        }

        #endregion

        #region Constructor

        public EngineGeometry(float bore, float stroke, float connectingRod, float compressionRatio)
        {
            Bore = bore;
            Stroke = stroke;
            ConnectingRod = connectingRod;
            CompressionRatio = compressionRatio;
        }

        #endregion
    }
}
