// Stand-in for GMap.NET's core types (coordinates, rectangles, the map manager), written from this
// program's callers: no tiles, no tile cache, no network.
using System;
using System.Windows;

namespace GMap.NET
{
	/// <summary>A geographic point in degrees; (0, 0) counts as empty.</summary>
	public struct PointLatLng : IEquatable<PointLatLng>
	{
		public PointLatLng(double lat, double lng)
		{
			Lat = lat;
			Lng = lng;
		}

		public double Lat { get; }
		public double Lng { get; }
		public bool IsEmpty => Lat == 0 && Lng == 0;

		public bool Equals(PointLatLng other) => Lat == other.Lat && Lng == other.Lng;
		public override bool Equals(object obj) => obj is PointLatLng other && Equals(other);
		public override int GetHashCode() => Lat.GetHashCode() ^ (Lng.GetHashCode() * 397);
	}

	/// <summary>A latitude/longitude rectangle: Top is the northern edge, Bottom the southern.</summary>
	public struct RectLatLng
	{
		public static readonly RectLatLng Empty = new RectLatLng();

		private RectLatLng(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; }
		public double Top { get; }
		public double Right { get; }
		public double Bottom { get; }
		public bool IsEmpty => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;

		public static RectLatLng FromLTRB(double left, double top, double right, double bottom) => new RectLatLng(left, top, right, bottom);

		public static RectLatLng Union(RectLatLng a, RectLatLng b) =>
			new RectLatLng(Math.Min(a.Left, b.Left), Math.Max(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Min(a.Bottom, b.Bottom));
	}

	/// <summary>A point in whole pixels.</summary>
	public struct GPoint
	{
		public GPoint(long x, long y)
		{
			X = x;
			Y = y;
		}

		public long X { get; }
		public long Y { get; }
	}

	public enum AccessMode
	{
		ServerAndCache,
		CacheOnly
	}

	/// <summary>One shared instance of T.</summary>
	public static class Singleton<T> where T : new()
	{
		public static T Instance { get; } = new T();
	}

	/// <summary>The map manager: the stand-in keeps the access mode and has no tile cache.</summary>
	public class GMaps
	{
		public AccessMode Mode { get; set; }

		/// <summary>Nothing is imported: there is no tile cache to import into.</summary>
		public bool ImportFromGMDB(string file) => false;

		/// <summary>No tiles are ever cached, so there is nothing to cancel.</summary>
		public void CancelTileCaching()
		{
		}
	}
}

namespace GMap.NET.Internals
{
	/// <summary>Web Mercator: 256 × 2^zoom pixels span the world, with y growing southwards.</summary>
	public static class MercatorProjection
	{
		private const double TileSize = 256;
		private const double MaxLatitude = 85.05112878;

		public static Point ToPixel(PointLatLng point, double zoom)
		{
			var size = TileSize * Math.Pow(2, zoom);
			var sinLat = Math.Sin(Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.Lat)) * Math.PI / 180);
			return new Point((point.Lng + 180) / 360 * size, (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size);
		}

		public static PointLatLng FromPixel(Point pixel, double zoom)
		{
			var size = TileSize * Math.Pow(2, zoom);
			var lat = 90 - 360 * Math.Atan(Math.Exp((pixel.Y / size - 0.5) * 2 * Math.PI)) / Math.PI;
			return new PointLatLng(lat, pixel.X / size * 360 - 180);
		}
	}
}
