/*
 * Tests scene loading: an XML scene drawn through its camera under a comma-decimal culture, from a
 * gzip copy and from a cache once the file is gone, and a BinaryFormatter copy that must bind its
 * texture again.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using Talnetec.Mesh.Loader;
using Xunit;

namespace Talnetec.Tests
{
	public class SceneTests
	{
		static readonly byte[] Green = { 0, 255, 0, 255 };

		/// <summary>
		/// A new folder holding a green image and scene.xml: one triangle in the x-z plane
		/// around the target at the origin, seen by Camera01 from -y. Read with ',' as the decimal
		/// separator, its first vertex would cover the lower left corner.
		/// </summary>
		static string writeScene()
		{
			// Each call gets its own folder, so tests share no files; the trailing slash lets
			// names be appended by concatenation.
			string dir = Path.Combine(Path.GetTempPath(), "talnetec-" + Guid.NewGuid()) + "/";
			Directory.CreateDirectory(dir);
			File.Copy(Window.Image("scene", Color.Lime, Color.Lime), dir + "green.png");
			// The face's material '0' names the Standard material, its vertex and texture indices
			// count from 1, and the camera position has two animation keys, at y −10 and −12.
			File.WriteAllText(dir + "scene.xml", "<Scene><Materials><Standard name='0'><Bitmap filename='green.png'/></Standard></Materials>"
				+ "<Geometry><Object3d name='Triangle'><Vertices>"
				+ "<Vertex id='1' x='-2.0' y='0' z='-2.0' nx='0' ny='-1' nz='0'/><Vertex id='2' x='2' y='0' z='-2' nx='0' ny='-1' nz='0'/>"
				+ "<Vertex id='3' x='0' y='0' z='2' nx='0' ny='-1' nz='0'/></Vertices>"
				+ "<TexVertices channel='0'><TexVertex id='1' u='0' v='0' w='0'/><TexVertex id='2' u='1' v='0' w='0'/><TexVertex id='3' u='0.5' v='1' w='0'/></TexVertices>"
				+ "<Faces><Face><VertIndices><Index id='1'/><Index id='2'/><Index id='3'/></VertIndices>"
				+ "<TexVertIndices channel='0' material='0'><Index id='1'/><Index id='2'/><Index id='3'/></TexVertIndices></Face></Faces>"
				+ "</Object3d></Geometry>"
				+ "<Targets><Target name='Camera01.Target'><Position x='0' y='0' z='0'/></Target></Targets>"
				+ "<Cameras><TargetCamera name='Camera01'><Target name='Camera01.Target'/><Position x='0' y='-10' z='0'><Anim><Position_XYZ>"
				+ "<Key x='0' y='-10' z='0'/><Key x='0' y='-12' z='0'/></Position_XYZ></Anim></Position></TargetCamera></Cameras></Scene>");
			return dir;
		}

		static void drawScene(string dir, string filename)
		{
			// One frame is drawn through the XmlSceneEffect, with the scene file name resolved
			// under rootDirectory.
			Window.Play(64, "<Effect type='XmlSceneEffect'><Parameter name='filename' value='" + filename + "'/>"
				+ "<Parameter name='rootDirectory' value='" + dir + "'/></Effect>").DrawFrame();
		}

		[Fact]
		public void XmlSceneIsDrawnThroughItsCameraAndCached()
		{
			string dir = writeScene();
			// Green at the centre under de-DE shows that the vertex coordinates were read
			// independently of the culture.
			Window.WithCommaDecimals(() => drawScene(dir, "scene.xml"));
			// Pixel 32, 26 lies in the lower half, below the console box.
			Assert.Equal(Green, Window.Pixel(32, 26));
			Assert.Equal(new byte[] { 0, 0, 0, 255 }, Window.Pixel(4, 4));

			// A gzip copy of the same XML must give the same picture.
			using (FileStream gz = File.Create(dir + "scene.xml.gz"))
			using (GZipStream zip = new GZipStream(gz, CompressionMode.Compress))
			{
				byte[] xml = File.ReadAllBytes(dir + "scene.xml");
				zip.Write(xml, 0, xml.Length);
			}
			drawScene(dir, "scene.xml.gz");
			Assert.Equal(Green, Window.Pixel(32, 26));

			// With the XML deleted, drawing 'scene.xml' again must still succeed, so the scene has
			// to come from a cache and not from the file.
			File.Delete(dir + "scene.xml");
			drawScene(dir, "scene.xml");
			Assert.Equal(Green, Window.Pixel(32, 26));
		}

		[Fact]
		public void BinarySceneLoadsItsTexturesAgain()
		{
			string dir = writeScene();
			// A GL context is made current before the loader runs, as the scene's Bitmap material
			// is to become a texture.
			Demo.OpenWindow(64, 64);
			Loader_xml loader = new Loader_xml();
			loader.DataDir = dir;
			Talnetec.Mesh.Object scene = loader.Load("scene.xml");
			// Mesh's display list id is NonSerialized, so after reading it is 0 and Mesh.Draw
			// compiles the list again.
			using (FileStream bin = File.Create(dir + "scene.bin"))
				new BinaryFormatter().Serialize(bin, scene);

			// Green at the centre shows that the material's texture was loaded and bound again
			// after deserialization.
			Window.Play(64, "<Effect type='SceneBin'><Parameter name='filename' value='" + dir + "scene.bin'/></Effect>").DrawFrame();
			Assert.Equal(Green, Window.Pixel(32, 26));
		}
	}
}
