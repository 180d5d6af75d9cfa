/*
 * Keeps a Point3d in a WPF dependency property and exposes X, Y and Z as separate doubles. Each
 * coordinate setter builds a new point from the new value and the two current coordinates, then
 * writes it back. Every change to the stored point runs OnPointChanged, which raises
 * PropertyChanged for all three coordinate names.
 */
namespace     Autodesk.AutoCAD.Ribbon { 
using     System.Windows;
using     System.ComponentModel;
using     Autodesk.AutoCAD.Ribbon;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;

#pragma warning disable 1591

    internal class Triple : DependencyObject, INotifyPropertyChanged {
        internal static readonly DependencyProperty Point3dProperty =
             DependencyProperty.Register("Point3d", typeof(Point3d), typeof(Triple), new
              PropertyMetadata(OnPointChanged));
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

#endregion // INotifyPropertyChanged Members
        
        /// <summary>
        /// Runs whether the point changed through Point3d or a coordinate setter, so bindings on X,
        /// Y and Z stay current either way.
        /// </summary>
        static void OnPointChanged(DependencyObject d,
                                     DependencyPropertyChangedEventArgs e) {
            Triple triple = (Triple)d;
            // The event is null when nothing has subscribed.
            if (triple.PropertyChanged != null) {
                triple.PropertyChanged(d, new PropertyChangedEventArgs("X"));
                triple.PropertyChanged(d, new PropertyChangedEventArgs("Y"));
                triple.PropertyChanged(d, new PropertyChangedEventArgs("Z"));
            }
        }

        public Point3d Point3d {
            get {
                return (Point3d)this.GetValue(Point3dProperty);
            }
            set {
                this.SetValue(Point3dProperty, value);
            }
        }
        public double X {
            get {
                return this.Point3d.X;
            }
            set {
                // A NaN value is dropped and the point keeps its old value.
                if(!double.IsNaN(value)) {
                    // With the point at (1,2,3), setting X to 5 stores (5,2,3).
                    this.Point3d = new Point3d(value, this.Y, this.Z);
                }
            }
        }
        public double Y {
            get {
                return this.Point3d.Y;
            }
            set {
                if(!double.IsNaN(value)) {
                    this.Point3d = new Point3d(this.X, value, this.Z);
                }
            }
        }
        public double Z {
            get {
                return this.Point3d.Z;
            }
            set {
                if(!double.IsNaN(value)) {
                    this.Point3d = new Point3d(this.X, this.Y, value);
                }
            }
        }
    }
} // Autodesk.AutoCAD.Ribbon
