/*
 * Process-wide registry of meshes by name: Add throws if the name is already present, and Get
 * returns null instead of throwing for an unknown name.
 */
using System;
using Talnetec.Mesh;
using System.Collections.Generic;

namespace Talnetec{
	public static class MeshManager{
		static Dictionary<string,Talnetec.Mesh.Object> Meshes;
		static MeshManager(){
			Meshes=new Dictionary<string, Talnetec.Mesh.Object>();
		}
		public static void Add(string name, Talnetec.Mesh.Object mesh){
			Meshes.Add(name,mesh);
		}
		public static Talnetec.Mesh.Object Get(string name){
			if(!Meshes.ContainsKey(name))return null;
			return Meshes[name];
		}		
	}
}
