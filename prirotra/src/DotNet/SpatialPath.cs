/*
 * Observable list of points with an open or closed flag, serialized by data contract.
 */
using System.Collections.ObjectModel;
using System.Numerics;
using System.Runtime.Serialization;

namespace prirotra.DotNet
{
    [DataContract]
    public class SpatialPath<PointT> : ModelBase
    {
        [DataMember(Name = "points")]
        public ObservableCollection<PointT> Points { get; }

        private bool _IsClosed;
        [DataMember(Name = "isClosed")]
        public bool IsClosed { get => _IsClosed; set => SetProperty(ref _IsClosed, value); }

        /// <summary>
        /// Resets the flag before emptying the points, so the result reads as an empty open path.
        /// </summary>
        public void Clear()
        {
            IsClosed = false;
            Points.Clear();
        }

        public SpatialPath()
        {
            Points = new ObservableCollection<PointT>();
        }

        /// <summary>
        /// Copies the list but not the items, so reference-type points stay shared with the
        /// original.
        /// </summary>
        public SpatialPath(SpatialPath<PointT> original)
        {
            Points = new ObservableCollection<PointT>(original.Points);
            IsClosed = original.IsClosed;
        }
    }
}
