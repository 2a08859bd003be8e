/*
 * Tests the formula parser, the key-frame path, the manual camera and the projection and look-at
 * matrices against OpenGL.
 */
using System;
using System.Collections;
using Talnetec.Math3d;
using Tao.OpenGl;
using Xunit;

namespace Talnetec.Tests
{
	public class MathTests
	{
		[Fact]
		public void FormulaEvaluatesAsArithmetic()
		{
			// Variable 0 is t, 1 is x and 2 is y; s and c are sine and cosine: (−3+7)·4 = 16, and
			// 16 % 5 = 1, then −sin(0.5)/cos(4) + 1.
			Parser p = new Parser("(-3+x)*y%5-s(t)/c(y)+(t*2)");
			p.SetVar(0, 0.5);
			p.SetVar(1, 7);
			p.SetVar(2, 4);
			Assert.Equal((-3 + 7.0) * 4 % 5 - Math.Sin(0.5) / Math.Cos(4) + 0.5 * 2, p.Calculate(), 9);

			// Number literals must parse the same under de-DE, where ',' is the decimal separator.
			Window.WithCommaDecimals(() => Assert.Equal(1.5, new Parser("1.5").Calculate()));
		}

		[Fact]
		public void SampleIsReadFromTheTable()
		{
			// i(3) reads key 3 of the sample table: 1.25 · 2 = 2.5.
			Parser p = new Parser("i(3)*2");
			Hashtable samples = new Hashtable();
			samples[3] = 1.25;
			p.SetSample(samples);
			Assert.Equal(2.5, p.Calculate());
		}

		[Fact]
		public void UnknownLetterFailsAtParse()
		{
			// An unknown letter must fail in the constructor, not later in Calculate.
			Assert.Throws<FormatException>(() => new Parser("q+1"));
		}

		[Fact]
		public void PathPassesThroughItsKeysAndClamps()
		{
			// Three keys sit at 0, 0.5 and 1; times below 0 or above 1 clamp to the end keys, and
			// Roll without roll keys is 0.
			KeyFramer path = new KeyFramer();
			path.AddPosition(new Vertex(0, 0, 0));
			path.AddPosition(new Vertex(2, 4, 6));
			path.AddPosition(new Vertex(10, 10, 10));
			Assert.Equal("x:0 y:0 z:0", path.Position(0.0).ToString());
			Assert.Equal("x:2 y:4 z:6", path.Position(0.5).ToString());
			Assert.Equal("x:10 y:10 z:10", path.Position(1.0).ToString());
			Assert.Equal("x:10 y:10 z:10", path.Position(3.0).ToString());
			Assert.Equal("x:0 y:0 z:0", path.Position(-1.0).ToString());
			Assert.Equal(0, path.Roll(0.7));
			path.AddRoll(0);
			path.AddRoll(10);
			path.AddRoll(20);
			Assert.Equal(10, path.Roll(0.5), 9);
			Assert.Equal(20, path.Roll(1.0), 9);
		}

		[Fact]
		public void ManualCameraMovesAlongItsAxes()
		{
			// Forward moves along +y, right along +x and up along +z, giving 1, 2, 3.
			Camera cam = new Camera("manual");
			cam.Manual = true;
			cam.MoveForward(2);
			cam.StrafeRight(1);
			cam.MoveUpward(3);
			Assert.Equal("x:1 y:2 z:3", cam.Position.ToString());
		}

		[Fact]
		public void ProjectionAndLookAtFillTheirSlots()
		{
			Matrix m = new Matrix();
			// Near 1, far 100 and 90° fields make both scale slots 1; slot 10 is far/(far−near) =
			// 100/99, slot 11 is 1 and slot 14 is −100/99.
			m.Projection(1, 100, Math.PI / 2, Math.PI / 2);
			double l = 100.0 / 99;
			double[] projection = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, l, 1, 0, 0, -l, 0 };
			for (int i = 0; i < 16; i++)
				Assert.Equal(projection[i], m[i], 9);

			Demo.OpenWindow(64, 64);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			// gluLookAt's result, read back from the GL modelview, must match LookAt to five
			// places.
			Glu.gluLookAt(5, 1, 2, 0, 0, 0, 0, 0, 1);
			Matrix gl = new Matrix();
			gl.LoadModelview();
			m.LookAt(5, 1, 2, 0, 0, 0, 0, 0, 1);
			for (int i = 0; i < 16; i++)
				Assert.Equal(gl[i], m[i], 5);
		}
	}
}
