// The library's example: format a position and parse it back, simplify a polyline, and search a
// spatial index holding a box that crosses the antimeridian.
using System;
using System.Globalization;
using Zalvedor.Core.Geo;
using Zalvedor.Core.Geo.GeoPix;

var london = SPoint.FromDegs(51.5, -0.1166667);
var text = PositionFormat.Seconds.Format(london, CultureInfo.InvariantCulture);
Console.WriteLine($"Formatted: {text}");
var parsed = SPoint.Parse(text);
Console.WriteLine($"Parsed back: {parsed.GeodeticLatDegs}, {parsed.LonDegs}");

var line = new[] { new PixelPointF(0, 0), new PixelPointF(1, 0.1f), new PixelPointF(2, -0.1f), new PixelPointF(3, 5), new PixelPointF(4, 6), new PixelPointF(5, 7) };
var simplified = DouglasPeucker.Simplify(line, DouglasPeucker.DistanceMetrics.PixelPoint, 0.5);
Console.WriteLine($"Simplified: {string.Join(" ", simplified)}");

var index = new SpatialIndex<Place>(new CylRect(-180, -90, 180, 90));
index.Add(new Place("Fiji", new CylRect(177, -21, -178, -12)));
index.Add(new Place("Britain", new CylRect(-8, 50, 2, 59)));
index.Add(new Place("Japan", new CylRect(129, 31, 146, 46)));
var query = new CylRect(170, -30, -170, 0);
foreach (var place in index.PossiblyIntersecting(query))
    Console.WriteLine($"Found: {place.Name}");

record Place(string Name, CylRect BoundingBox) : ISpatialObject;
