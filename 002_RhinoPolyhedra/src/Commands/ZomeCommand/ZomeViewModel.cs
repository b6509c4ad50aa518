/*
 * Holds the zome parameters behind a view model whose setters clamp each value to a fixed range
 * and raise change notices, and builds the dome mesh from them through ZonohedronDome.Create.
 * ZomeViewModelSettings carries the four tunable values between the view model and callers,
 * without Height or Plane. CreateZome also stores the largest cut proportion the generator
 * reports, which SnapToNearest can later apply.
 */
using PolyhedraCommon.Geometry;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

namespace RhinoPolyhedra.Commands.ZomeCommand
{
    internal struct ZomeViewModelSettings
    {
        /// <summary>
        /// These defaults equal the view model's field initializers.
        /// </summary>
        public static ZomeViewModelSettings Default()
        {
            return new ZomeViewModelSettings()
            {
                Count = 18,
                AngleDegrees = 58.6,
                CutProportion = 0.5252,
                KiteRatio = 1.033
            };
        }
        public int Count { get; set; }
        public double AngleDegrees { get; set; }
        public double CutProportion { get; set; }
        public double KiteRatio { get; set; }
    }

    internal class ZomeViewModel : ViewModel
    {
        public Plane Plane { get; set; } = Plane.WorldYZ;

        #region Constructors

        public ZomeViewModel()
        {
            Plane = Plane.WorldYZ;
        }

        public void SetDefaults()
        {
            ZomeViewModelSettings defaults = ZomeViewModelSettings.Default();
            this.Count = defaults.Count;
            this.AngleDegrees = defaults.AngleDegrees;
            this.CutProportion = defaults.CutProportion;
            this.KiteRatio = defaults.KiteRatio;
        }

        public ZomeViewModelSettings GetSettings()
        {
            return new ZomeViewModelSettings()
            {
                Count = Count,
                AngleDegrees = AngleDegrees,
                CutProportion = CutProportion,
                KiteRatio = KiteRatio
            };
        }

        /// <summary>
        /// Values pass through the clamping setters, so out-of-range settings are pulled into
        /// range; Height keeps its field default of 10.
        /// </summary>
        public ZomeViewModel(ZomeViewModelSettings settings)
        {
            this.Count = settings.Count;
            this.AngleDegrees = settings.AngleDegrees;
            this.CutProportion = settings.CutProportion;
            this.KiteRatio = settings.KiteRatio;
        }

        #endregion

        #region Height


        private double m_height = 10;

        public double Height
        {
            get { return m_height; }
            set
            {
                // Height is held between 1 and 100, e.g. 0.5 becomes 1.
                var v = RhinoMath.Clamp(value, 1.0, 100.0);
                if (SetProperty(v, ref m_height))
                {
                    RaisePropertyChanged(nameof(Height));
                }       
            }
        }

        # endregion

        #region Count

        private int m_count = 18;

        public int Count
        {
            get { return m_count; }
            set
            {
                // Count is held between 3 and 25, e.g. 30 becomes 25; the change notice fires only
                // when the clamped value differs from the stored one.
                var v = RhinoMath.Clamp(value, 3, 25);
                if(SetProperty(v, ref m_count))
                {
                    RaisePropertyChanged(nameof(Count));
                }
            }
        }

        #endregion

        #region AngleDegrees

        private double m_angle_degrees = 58.6;

        public double AngleDegrees
        {
            get { return m_angle_degrees; } 
            set
            {
                var v = RhinoMath.Clamp(value, 15, 80);
                if(SetProperty(v, ref m_angle_degrees))
                {
                    RaisePropertyChanged(nameof(AngleDegrees));
                    // AngleRadians is computed from the degrees field, so its change notice is
                    // raised here too.
                    RaisePropertyChanged(nameof(AngleRadians));
                }
            }
        }

        public double AngleRadians
        {
            get { return RhinoMath.ToRadians(m_angle_degrees); }
        }

        #endregion

        #region CutProportion

        private double m_cut_proportion = 0.5252;

        public double CutProportion
        {
            get {  return m_cut_proportion; }
            set
            {
                var v = RhinoMath.Clamp(value, 0.1, 1.0);
                if(SetProperty(v, ref m_cut_proportion))
                {
                    RaisePropertyChanged(nameof(CutProportion));
                }
            }
        }

        /// <summary>
        /// Unset until CreateZome runs, so SnapToNearest does nothing before the first dome is
        /// built.
        /// </summary>
        private double m_cut_suggested = RhinoMath.UnsetValue;

        public void SnapToNearest()
        {
            // The suggested value still goes through the CutProportion setter, so it is clamped to
            // the range 0.1 to 1.0.
            if (RhinoMath.IsValidDouble(m_cut_suggested))
                CutProportion = m_cut_suggested;
        }

        #endregion

        #region KiteRatio

        private double m_kite_ratio = 1.033;

        public double KiteRatio
        {
            get { return m_kite_ratio; }
            set
            {
                var v = RhinoMath.Clamp(value, 0.8, 1.2);
                if (SetProperty(v, ref m_kite_ratio))
                {
                    RaisePropertyChanged(nameof(KiteRatio));
                }
            }
        }

        public void SetToDiamond()
        {
            KiteRatio = 1.0;
        }

        #endregion

        public Mesh CreateZome()
        {
            // Uses the current clamped values; the max_proportion output is kept for
            // SnapToNearest.
            var zome = ZonohedronDome.Create(Count, Height, AngleDegrees, CutProportion, KiteRatio, out var max_proportion);
            m_cut_suggested = max_proportion;
            return zome;
        }
    }
}
