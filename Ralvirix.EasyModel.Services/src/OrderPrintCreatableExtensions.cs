/*
 * Adapts an order's design output geometries into TargetFile items, wrapping each scan and mesh
 * pair in a TargetFileFromMesh with the scan first; the Select is evaluated lazily on enumeration.
 */
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Services;
using System.Collections.Generic;
using System.Linq;

namespace Ralvirix.EasyModel.Services
{
    public static class OrderPrintCreatableExtensions
    {
        public static IEnumerable<TargetFile> DesignOutputGeometriesAsTargetFiles(this OrderPrintCreatable p)
        {
            return p.DesignOutputGeometries.Select(t => new TargetFileFromMesh(t.Item2, t.Item1));
        }
    }
}
