// Stand-in for Managed DirectX (textures, vertex buffers and meshes of Microsoft.DirectX.Direct3D), for
// building and running under Mono. Nothing is drawn or uploaded: loads fail like the real ones when the
// file does not exist, and otherwise give an object that keeps only its size (and locked data).
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.DirectX
{
	public class GraphicsStream : MemoryStream
	{
	}
}

namespace Microsoft.DirectX.Direct3D
{
	public enum Pool { Default = 0, Managed = 1 }

	[Flags]
	public enum LockFlags { None = 0, Discard = 8192 }

	public enum Filter { None = 1, Box = 5 }

	[Flags]
	public enum VertexFormats { None = 0, Transformed = 4, Diffuse = 64, Texture1 = 256 }

	[Flags]
	public enum MeshFlags { Managed = 136 }

	public struct SurfaceDescription
	{
		public int Width;
		public int Height;
	}

	public class BaseTexture
	{
	}

	public class Texture : BaseTexture
	{
		private readonly int width;
		private readonly int height;
		private Array locked;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
		{
			this.width = width;
			this.height = height;
		}

		public SurfaceDescription GetLevelDescription(int level)
		{
			SurfaceDescription description = new SurfaceDescription();
			description.Width = Math.Max(1, width >> level);
			description.Height = Math.Max(1, height >> level);
			return description;
		}

		/// <summary>Gives an array of the asked type and ranks; it stays the texture's data.</summary>
		public Array LockRectangle(Type typeLock, int level, LockFlags flags, params int[] ranks)
		{
			if (locked == null || locked.GetType().GetElementType() != typeLock || locked.Length != Count(ranks))
				locked = Array.CreateInstance(typeLock, ranks);
			return locked;
		}

		public void UnlockRectangle(int level)
		{
		}

		private static int Count(int[] ranks)
		{
			int count = 1;
			foreach (int rank in ranks)
				count *= rank;
			return count;
		}
	}

	public sealed class TextureLoader
	{
		private TextureLoader()
		{
		}

		public static Texture FromFile(Device device, string srcFile)
		{
			return FromFile(device, srcFile, 0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.Box, Filter.Box, 0);
		}

		/// <summary>
		/// Throws like the real loader when the file does not exist; a width or height of 0 takes the
		/// image's own size (read from a DDS header or through System.Drawing; 1 when unreadable).
		/// </summary>
		public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			if (!File.Exists(srcFile))
				throw new FileNotFoundException("Texture file not found: " + srcFile, srcFile);
			if (width == 0 || height == 0)
			{
				Size size = ImageSize(srcFile);
				if (width == 0)
					width = size.Width;
				if (height == 0)
					height = size.Height;
			}
			return new Texture(device, width, height, mipLevels, usage, format, pool);
		}

		private static Size ImageSize(string file)
		{
			try
			{
				using (FileStream stream = File.OpenRead(file))
				{
					byte[] header = new byte[20];
					if (stream.Read(header, 0, header.Length) == header.Length && header[0] == 'D' && header[1] == 'D' && header[2] == 'S' && header[3] == ' ')
						return new Size(BitConverter.ToInt32(header, 16), BitConverter.ToInt32(header, 12));
					stream.Position = 0;
					using (Image image = Image.FromStream(stream, false, false))
					{
						return image.Size;
					}
				}
			}
			catch (Exception)
			{
				return new Size(1, 1);
			}
		}
	}

	public struct CustomVertex
	{
		public struct TransformedColoredTextured
		{
			public TransformedColoredTextured(float xvalue, float yvalue, float zvalue, float rhwvalue, int c, float u, float v)
			{
			}

			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
		}
	}

	public class VertexBuffer : IDisposable
	{
		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
		}

		public void SetData(object data, int lockAtOffset, LockFlags flags)
		{
		}

		public void Dispose()
		{
		}
	}

	public struct ExtendedMaterial
	{
		public Material Material3D;
		public string TextureFilename;
	}

	public struct IntersectInformation
	{
		public float Dist;
	}

	/// <summary>A mesh with no geometry: it has no materials, draws nothing and nothing hits it.</summary>
	public class Mesh
	{
		private Mesh()
		{
		}

		public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
		{
			if (!File.Exists(filename))
				throw new FileNotFoundException("Mesh file not found: " + filename, filename);
			materials = new ExtendedMaterial[0];
			return new Mesh();
		}

		public static Mesh FromFile(string filename, MeshFlags options, Device device, out GraphicsStream adjacency, out ExtendedMaterial[] materials)
		{
			Mesh mesh = FromFile(filename, options, device, out materials);
			adjacency = new GraphicsStream();
			return mesh;
		}

		public static Mesh Sphere(Device device, float radius, int slices, int stacks)
		{
			return new Mesh();
		}

		public void DrawSubset(int attributeID)
		{
		}

		public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit)
		{
			closestHit = new IntersectInformation();
			return false;
		}
	}
}
