/*
 * Loads a scene from an XML file and draws it through a chosen camera. Init builds a cache key
 * from the filename and directory parameters, reuses a scene already held by MeshManager under
 * that key, and otherwise loads it with Loader_xml and registers it. Draw resets both matrices to
 * identity, turns depth testing off, selects the camera named by the camera parameter and draws
 * the scene at the timer parameter's value. Init must run before Draw, because mesh3d starts as
 * null.
 */
using System;
using Tao.OpenGl;

using Talnetec.Mesh;
using Talnetec.Math3d;
using Talnetec.Mesh.Loader;


 
namespace Talnetec.Effects
{
	public class XmlSceneEffect : Effect
	{


		private Talnetec.Mesh.Object mesh3d;
		private DateTime start;
		public  Parameter timer = new Parameter("interne tijdseenheid", typeof(double), 0.0);
		public  Parameter filename = new Parameter("filename of the xml file to load", typeof(string));
		public  Parameter rootDirectory = new Parameter("the directory where the model+texture are stored", typeof(string));
		public  Parameter camera = new Parameter("filename of the serialized scene file to load", typeof(string),"Camera01");

		public XmlSceneEffect()
			: base()
		{
			mesh3d = null; 
		}

		public override void Init()
		{

		    // Filename comes first and directory second, so "scene.xml" with "data/" gives the key
		    // "scene.xmldata/".
		    string key =     ((string)(filename.Value)+(string)(rootDirectory.Value));

		    Console.WriteLine("xml filename "  + (string)(filename.Value) );


		    Loader_xml loader = new  Talnetec.Mesh.Loader.Loader_xml();
			
		    loader.DataDir =        (string) (  rootDirectory.Value);

            
          // When another effect already loaded the same key, that scene object is shared and the
          // loader built above goes unused.
          mesh3d = MeshManager.Get(key);

          if (mesh3d ==null)
		  {
                mesh3d = loader.Load(     (string) filename.Value );
                // The start time is set only when this effect does the loading, not when the scene
                // comes from the cache.
                start = DateTime.Now;

                MeshManager.Add(key, mesh3d);
		  }
				
		}
		
		public override object Draw()
		{
		    Gl.glMatrixMode(Gl.GL_PROJECTION);					// Select The Projection Matrix
		    Gl.glLoadIdentity();		

            Gl.glMatrixMode(Gl.GL_MODELVIEW);					// Select The Modelview Matrix

		    Gl.glLoadIdentity();			
	
			Gl.glDisable (Gl.GL_DEPTH_TEST);

			// The value is a camera name, as stored by Loader_xml from a TargetCamera element's
			// name attribute.
			mesh3d.SelectCamera((string)camera.Value);
			mesh3d.Draw((double)timer.Value);
		    return null ;
		}

		
		

	}
}
