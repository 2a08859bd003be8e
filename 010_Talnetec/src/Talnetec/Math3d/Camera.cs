/*
 * Holds a viewpoint and applies it to the OpenGL matrix stack. In manual mode, DoCamera builds the
 * view from Position, Direction and UpVector, which the Move and Rotate methods change. Otherwise
 * the KeyFramer in Path supplies the position, look-at point and roll for a given key frame.
 * Direction, RightVector and UpVector start as the y, x and z axes, and the rotations rebuild one
 * from the others through cross products.
 */
using System;
using Tao.OpenGl;
using Tao.Sdl;
namespace Talnetec.Math3d{
	/// <summary>
	/// A camera class. If Manual is enabled the position is set by Position.
	/// Otherwise the position is set by the keyframer.
	/// </summary>
	[Serializable()]
	public class Camera
	{
		public  bool Manual;//manual mode is on or off set in Position, otherwise user keyframer
		public  Vertex Position;
		public 	Vertex Direction;
		public 	Vertex RightVector;
		public 	Vertex UpVector;
		public  string Name;
		public 	Vertex Rotation;
		public 	double Fov;
		public 	double ClipNear;
		public  double ClipFar;
		public 	double AspectRatio;
		public  KeyFramer Path;
		Matrix matrix;
		public 	 Camera()
		{
			init();
		}
		public   Camera(string name)
		{
			init();
			this.Name=name;
		}
		private void init(){
			Position=new Vertex(0.0,0.0,0.0);
			Path=new KeyFramer();
			Rotation=new Vertex(0.0,0.0,0.0);
			RightVector=new Vertex(1,0,0);
			UpVector= new Vertex(0,0,1);
			Direction= new Vertex(0,1,0);
			Fov=45;
			ClipNear=1;
			ClipFar=1000;
			AspectRatio=1;
			Manual=false;
		}
		public void Move(Vertex direction){
			Position+=direction;
		}
		/// <summary>
		/// The angle is multiplied by 3.14, so 0.5 turns the basis by about 90 degrees. Rotation
		/// keeps only the last angle, while the vectors accumulate every call.
		/// </summary>
		public void RotateZ(double angle){
			Rotation.Z=angle;
			 RightVector=(RightVector*Math.Cos(Rotation.Z*3.14)
			+ (UpVector*Math.Sin(Rotation.Z*3.14))).Normalize();
			// Negating Direction × RightVector gives back the original up vector: with the
			// defaults, (0,1,0)×(1,0,0) is (0,0,-1), which negates to (0,0,1).
			UpVector=-1.0*((Vertex.Cross(Direction, RightVector)));
		}
		public void RotateY(double angle){
			Rotation.Y=angle;
			Direction=(Direction*Math.Cos(Rotation.Y*3.14)
				-(RightVector*Math.Sin(Rotation.Y*3.14))).Normalize();
			RightVector=(Vertex.Cross(Direction,UpVector));
		}
		public void RotateX(double angle){
			Rotation.X=angle;
			Direction=(Direction*Math.Cos(Rotation.X*3.14)+
				(UpVector*Math.Sin(Rotation.X*3.14))).Normalize();
			UpVector=-1.0*(Vertex.Cross(Direction,RightVector));
		}
		public void DoCamera(){
			Glu.gluPerspective(Fov,AspectRatio, ClipNear, ClipFar);
			Vertex lookat= (Position+Direction);
			
			Glu.gluLookAt(Position.X, Position.Y, Position.Z,
			              lookat.X, lookat.Y, lookat.Z,
			              UpVector.X, UpVector.Y, UpVector.Z);
		}
		public void DoCamera(double keyFrame){
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			if(Manual){
				DoCamera();
				return;
			}
			Glu.gluPerspective(Fov,AspectRatio, ClipNear, ClipFar);
			
			// Keyframed mode overwrites Position on every call, so any Move made in between is
			// lost. UpVector still comes from the manual fields.
			Position = Path.Position(keyFrame);
			Vertex lookat=  Path.Lookat(keyFrame);
			double roll= Path.Roll(keyFrame);
			// Multiplied in before gluLookAt, so the roll turns the finished view about the eye's
			// viewing axis.
			Gl.glRotated(roll, 0,0,1);
			
			Glu.gluLookAt(Position.X, Position.Y, Position.Z,
			              lookat.X, lookat.Y, lookat.Z,
			              UpVector.X, UpVector.Y, UpVector.Z);
		}
		public void MoveForward(double Distance)
		{
			// A positive distance moves toward the point DoCamera looks at.
			Position += Direction * Distance;
		}

		public void StrafeRight(double Distance)
		{

			Position += RightVector * Distance;
		}

		public void MoveUpward(double Distance)
		{
			Position += UpVector * Distance;
		}
		public override string ToString ()
		{
			string Ret="";
			Ret+="path : "+Path;
			
			return Ret;
		}
	}
}
