/*
 * Builds a scene Object from an XML file, which may be gzip-compressed, with numbers read in the
 * invariant culture. Load parses the document and then fills the scene in a fixed order. Materials
 * come first, because meshes are built over scene.Materials and faces look materials up by index.
 * Geometry follows, then targets, whose positions the camera loader needs as look-at keys, and
 * finally cameras. The scene and position fields are shared by the private loaders, so those
 * loaders only work during a Load call.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.IO.Compression;
using System.Globalization;
 
using Tao.OpenGl;


namespace Talnetec.Mesh.Loader
{

	public class Loader_xml 
	{
		/// <summary>
		/// Trail of text for messages: loadMatrix and loadGeometry append to it on entry and
		/// restore the old value on exit.
		/// </summary>
		private string position;
		/// <summary>
		/// Load replaces this with a new Object, so each call returns a separate scene.
		/// </summary>
		private Object scene;

		/// <summary>
		/// Joined to file names by plain concatenation, so it needs a trailing separator: "data/" +
		/// "ship.xml" gives "data/ship.xml".
		/// </summary>
		public string DataDir = "./";

		public Loader_xml(){

		}


		/// <summary>
		/// Throws unless the node is named Matrix, then fills rows 0, 1, 2 and so on in document
		/// order, one per Row child, with the x, y and z attributes parsed as integers into columns
		/// 0 to 2.
		/// </summary>
		Talnetec.Math3d.Matrix loadMatrix(XmlNode root)
		{
			string oldpos = position;
			position += " loadMatrix() >";

			if (root.Name!="Matrix")
				throw new Exception(position + "attempting to load a non matrix xml node as a matrix");

			Talnetec.Math3d.Matrix m = new Talnetec.Math3d.Matrix();
			int i = 0;
			foreach( XmlNode n in root.SelectNodes("./Row") )
			{
				Console.WriteLine(position  + "| " + n.Name);
				m[i,0] = int.Parse(n.Attributes["x"].Value);
				m[i,1] = int.Parse(n.Attributes["y"].Value);
				m[i,2] = int.Parse(n.Attributes["z"].Value);
				i++;
			}

			Console.WriteLine(m);
			position = oldpos;
			return m;
		}
		/// <summary>
		/// Maps each Target's name to its animated position keys. If there are no keys, the static
		/// Position becomes the only entry, so every list holds at least one vertex. A repeated
		/// name replaces the earlier entry.
		/// </summary>
		Dictionary<string,List<Talnetec.Math3d.Vertex>> loadTarget(XmlNodeList root)
		{

			Dictionary<string,List<Talnetec.Math3d.Vertex>> result = new Dictionary<string,List<Talnetec.Math3d.Vertex>>();
			int i = 0;
			foreach( XmlNode n in root )
			{
				string name = n.Attributes["name"].Value;
				XmlNode pos = n.SelectSingleNode("Position");
				double x = double.Parse(pos.Attributes["x"].Value, CultureInfo.InvariantCulture);
				double y = double.Parse(pos.Attributes["y"].Value, CultureInfo.InvariantCulture);
				double z =	double.Parse(pos.Attributes["z"].Value, CultureInfo.InvariantCulture);
				Talnetec.Math3d.Vertex posv = new 	Talnetec.Math3d.Vertex(x,y,z);


				List<Talnetec.Math3d.Vertex>  animposition= new List<Talnetec.Math3d.Vertex>();


				foreach (XmlNode k in  pos.SelectNodes("Anim/Position_XYZ/Key"))
				{
					double ix = double.Parse(k.Attributes["x"].Value, CultureInfo.InvariantCulture);
					double iy = double.Parse(k.Attributes["y"].Value, CultureInfo.InvariantCulture);
					double iz =	double.Parse(k.Attributes["z"].Value, CultureInfo.InvariantCulture);
					Talnetec.Math3d.Vertex v = new Talnetec.Math3d.Vertex(ix,iy,iz);
					animposition.Add(v);

				}
				if (animposition.Count<1)
				  animposition.Add(posv);

				result[name] = animposition;
 
			}

				return result;
		
		}

		/// <summary>
		/// Every TargetCamera must name a target present in targets, or the dictionary lookup
		/// throws. Each target vertex becomes a look-at key in order, the static Position sets
		/// cam.Position, and then the position and roll keys are added.
		/// </summary>
		void loadCamera(XmlNodeList root,Dictionary<string,List<Talnetec.Math3d.Vertex>> targets)
		{
			foreach( XmlNode n in root )
			{
				string name = n.Attributes["name"].Value;  
				
				string targetName = n.SelectSingleNode("Target").Attributes["name"].Value;

				List<Talnetec.Math3d.Vertex>  target = targets[targetName];

				Talnetec.Math3d.Camera cam = new Talnetec.Math3d.Camera();

				 
				foreach (Talnetec.Math3d.Vertex v in target)
				  cam.Path.AddLookat(v);

				XmlNode pos = n.SelectSingleNode("Position");
				double x = double.Parse(pos.Attributes["x"].Value, CultureInfo.InvariantCulture);
				double y = double.Parse(pos.Attributes["y"].Value, CultureInfo.InvariantCulture);
				double z =	double.Parse(pos.Attributes["z"].Value, CultureInfo.InvariantCulture);
				cam.Position = new Talnetec.Math3d.Vertex(x,y,z);

				// Unlike targets, no fallback is added here, so a camera with no keys gets no path
				// positions.
				foreach (XmlNode k in  pos.SelectNodes("Anim/Position_XYZ/Key"))
				{
					double ix = double.Parse(k.Attributes["x"].Value, CultureInfo.InvariantCulture);
					double iy = double.Parse(k.Attributes["y"].Value, CultureInfo.InvariantCulture);
					double iz =	double.Parse(k.Attributes["z"].Value, CultureInfo.InvariantCulture);
					Talnetec.Math3d.Vertex v = new Talnetec.Math3d.Vertex(ix,iy,iz);
					cam.Path.AddPosition(v);

				}



				foreach ( XmlNode k in n.SelectNodes("Roll/Anim/Bezier_XYZ/Key"))
				{
					double roll = double.Parse(k.Attributes["v"].Value, CultureInfo.InvariantCulture);
					Console.WriteLine(roll);
					cam.Path.AddRoll(roll);
				}

				// A later camera with the same name replaces the earlier one.
				scene.Cameras[name] = cam;
			}


				return ;
		
		}


		/// <summary>
		/// Each Standard element becomes a Material, inserted at the position given by its name
		/// attribute parsed as an integer, which is the index faces later use.
		/// </summary>
		void loadMaterials(XmlNode root)
		{
			int i =0;
			
			foreach(XmlNode b in root.SelectNodes("./Standard"))
			{
				Material  mat = new Material();
				string id = b.Attributes["name"].Value;
				Console.WriteLine("loading material :" + id);
				// When several Bitmap children are present, the last one ends up as the diffuse
				// map.
				foreach (XmlNode node in b.SelectNodes("./Bitmap"))
				{
					string filename = node.Attributes["filename"].Value;
				   	mat.DiffuseMap = TextureManager.GetTexture(DataDir + filename);	
				}
                   scene.Materials.Insert(int.Parse(id), mat);

			}
		}
		/// <summary>
		/// Each Object3d becomes a Mesh that shares scene.Materials. After all its faces are read,
		/// its display list is built and the mesh is added to the scene.
		/// </summary>
		void loadGeometry(XmlNode root)
		{
			string oldpos = position;
			position += " Geometry >";

			int i = 0;

			foreach(XmlNode b in root.SelectNodes("./Object3d"))
			{
				Mesh mesh = new Mesh( scene.Materials);
				Console.WriteLine("attempting to load :" + b.Attributes["name"].Value);
				foreach(XmlNode node in b.SelectNodes("./Vertices/Vertex"))
				{
				   // A vertex's position in mesh.Vertices follows document order, not this id.
				   int id = int.Parse(node.Attributes["id"].Value);
				   Talnetec.Math3d.Vertex v = new  Talnetec.Math3d.Vertex();
				   v.X = double.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture);
				   v.Y = double.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture);
				   v.Z = double.Parse(node.Attributes["z"].Value, CultureInfo.InvariantCulture);
				   mesh.Vertices.Add(v);

				   Talnetec.Math3d.Vertex n = new  Talnetec.Math3d.Vertex();
				   n.X = double.Parse(node.Attributes["nx"].Value, CultureInfo.InvariantCulture);
				   n.Y = double.Parse(node.Attributes["ny"].Value, CultureInfo.InvariantCulture);
				   n.Z = double.Parse(node.Attributes["nz"].Value, CultureInfo.InvariantCulture);				
				}

				foreach(XmlNode channel in b.SelectNodes("./TexVertices"))
				{
					int cid = int.Parse(channel.Attributes["channel"].Value);
					// The channel attribute gives the insert position of this channel's coordinate
					// list.
					mesh.Textures.Insert(cid,new List<TextureCoordinate>());

					foreach(XmlNode node in channel.SelectNodes("./TexVertex"))
					{
					    int id = int.Parse(node.Attributes["id"].Value);
					    TextureCoordinate t = new TextureCoordinate();
					    t.u = double.Parse(node.Attributes["u"].Value, CultureInfo.InvariantCulture);
                        // V is inverted, so a file value of 0.25 is stored as 0.75.
                        t.v =   1.0 - double.Parse(node.Attributes["v"].Value, CultureInfo.InvariantCulture);

					   double  w = double.Parse(node.Attributes["w"].Value, CultureInfo.InvariantCulture);


						mesh.Textures[cid].Add(t);
					
					}
				}


				foreach (XmlNode node in b.SelectNodes("./Faces/Face"))
				{
				  Face f = new Face();
				   
				   f.Material =  new   List<Material>();
				  

				   foreach(XmlNode faceElement in node.ChildNodes)
				   {

				      // Here "channel" counts the corners of the face, not texture channels.
				      int channel = 0;
					  switch (faceElement.Name)
					  {
						  case "VertIndices":

							  channel= 0;
							  foreach (XmlNode index in faceElement.ChildNodes)
							  {
							      VertexIndex vi = new VertexIndex();
                                  // File ids are 1-based: id 1 becomes vertex index 0.
                                  vi.Vertex = int.Parse(index.Attributes["id"].Value) - 1;
								  f[channel] = vi;
								  channel++;
							  }


							  break;
						  case "TexVertIndices":


							   channel= 0;

                               int texchannel = int.Parse(faceElement.Attributes["channel"].Value);

							   string mat  = faceElement.Attributes["material"].Value;
							   // "-1" stores a null material, so the per-channel material list
							   // stays in step with texchannel.
							   if (mat != "-1")
								   f.Material.Insert(texchannel,scene.Materials[int.Parse(mat)]);
							   else
								   f.Material.Insert(texchannel,null);

							  foreach (XmlNode index in faceElement.ChildNodes)
							  {
								  // Each UV index goes to the corner at the same position as in
								  // VertIndices, also turned from 1-based to 0-based.
								  f[channel].UV.Insert(texchannel,( int.Parse(index.Attributes["id"].Value) -1));
								  channel++;
							  }



							  break;
					      case "Normal":
							  break;
						  // Normal children are skipped, and any other element name aborts the
						  // whole load.
						  default:throw new Exception("velrolix : unknwon faceelement " + faceElement.Name);
					  }
				   }

				   mesh.Faces.Add(f);

				}
				mesh.MakeDisplayList();
				scene.Meshes.Add(mesh);
			}
			position = oldpos;

		}

		public Talnetec.Mesh.Object Load(string filename)
		{
			int state = 0;
			scene = new Object();

			XmlDocument xmldoc = new XmlDocument();
			// With no resolver, external resources such as DTDs are not fetched while parsing.
			xmldoc.XmlResolver = null;

			Console.WriteLine(Path.GetExtension(filename));
			// Only a final ".gz" extension triggers decompression, so "scene.xml.gz" is unzipped
			// and "scene.xml" is read directly.
			switch(Path.GetExtension(filename))
			{
				case ".gz":
					using (Stream s = new FileStream(DataDir + filename,FileMode.Open))
					using (GZipStream gs = new GZipStream(s,CompressionMode.Decompress))
						xmldoc.Load(gs);
					break;
				default:
      	        	using (Stream fs = new FileStream(DataDir + filename,FileMode.Open))
						xmldoc.Load(fs);
					break;

			}


            XmlNodeList nodes;

			nodes = xmldoc.SelectNodes("/Scene/Materials");

			foreach(XmlNode node in nodes)
				loadMaterials(node);

            nodes = xmldoc.SelectNodes("/Scene/Geometry");

			foreach(XmlNode node in nodes)
				loadGeometry(node);

			
			Console.WriteLine("einde van de geometrie");
			
			nodes = xmldoc.SelectNodes("/Scene/Targets/Target");

			// Targets are read before cameras, since loadCamera finds each camera's target by
			// name.
			Dictionary<string,List<Talnetec.Math3d.Vertex>> targets = loadTarget(nodes);
			Console.WriteLine("en dan nu de targets");
			// Only logs the targets and their vertices to the console.
			foreach (KeyValuePair<string, List<Talnetec.Math3d.Vertex>> target  in targets)
			{
               Console.WriteLine("bezig met");	
			   Console.WriteLine(target.Key);	
				foreach (Talnetec.Math3d.Vertex v in target.Value)
				  Console.WriteLine(v);
			}


			nodes = xmldoc.SelectNodes("/Scene/Cameras/TargetCamera");

			loadCamera(nodes,targets);


			return scene;
		}






	}

}
