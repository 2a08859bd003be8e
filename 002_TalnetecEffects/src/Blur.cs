using System;

namespace Talnetec.Effects
{
    public class Blur : Effect
    {
        #region << Variables >>

        private uint[] data;
        public Parameter lengthX = new Parameter("", typeof(Parser), new Parser("1"));
        public Parameter lengthY = new Parameter("", typeof(Parser), new Parser("1"));
        public Parameter texture = new Parameter("texture object", typeof(Texture));
        public Parameter timer = new Parameter("", typeof(double), 0d);

        #endregion << Variables >>

        #region << Initialize >>

        public Blur()
        {
            // This holds 512 * 512 pixels; Draw makes it larger for a larger texture.
            this.data = new uint[0x40000];
        }

        ~Blur()
        {
        }

        #endregion << Initialize >>

        #region << Functions >>

        public override object Draw()
        {
            Texture texture = (Texture)this.texture.Value;
            ((Parser)lengthX.Value).SetVar(0, (Double)timer.Value);
            ((Parser)lengthY.Value).SetVar(0, (Double)timer.Value);
			Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, texture.Id);

            int width = 0;
            int height = 0;

            Tao.OpenGl.Gl.glGetTexLevelParameteriv(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, Tao.OpenGl.Gl.GL_TEXTURE_WIDTH, out width);
            Tao.OpenGl.Gl.glGetTexLevelParameteriv(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, Tao.OpenGl.Gl.GL_TEXTURE_HEIGHT, out height);
            if (this.data.Length < width * height)
                this.data = new uint[width * height];
            Tao.OpenGl.Gl.glGetTexImage(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, Tao.OpenGl.Gl.GL_RGBA, Tao.OpenGl.Gl.GL_UNSIGNED_INT_8_8_8_8, this.data);

            short a1 = Convert.ToInt16(((Parser)lengthX.Value).Calculate());
            int kw = Convert.ToInt32(((Parser)lengthY.Value).Calculate());

            // This starts index so that it equals y * width + x, skipping the first row and
            // column.
            int index = width - 1;

            for (int y = 1; y < height; ++y)
            {
                ++index;

                for (int x = 1; x < width; ++x)
                {
                    ++index;

                    // Masking keeps two 8-bit channels in separate 16-bit lanes, so one multiply
                    // blends both. The next three lines shift the other two channels down to do
                    // the same.
                    uint a = this.data[index - 1] & 0x00ff00ff;
                    uint I = this.data[index] & 0x00ff00ff;
                    uint i = this.data[index - width] & 0x00ff00ff;

                    uint b = (this.data[index - 1] & 0xff00ff00) >> 8;
                    uint J = (this.data[index] & 0xff00ff00) >> 8;
                    uint j = (this.data[index - width] & 0xff00ff00) >> 8;

                    // Each lane moves from this pixel toward the left pixel by a1/256. A value of
                    // 0 keeps the pixel and 256 takes the neighbour, so a1 = 128 gives the
                    // midpoint. Adding half a step (0x80) to each lane rounds to the nearest value,
                    // so that the in-place blend does not darken the picture a step every frame.
                    uint t = (uint)(((a - I) * a1 + 0x00800080 >> 8) + I) & 0x00ff00ff;
                    uint u = (uint)(((b - J) * a1 + 0x00800080 >> 8) + J) & 0x00ff00ff;

                    // The left-blended value is then blended toward the pixel above by kw/256.
                    uint o = (uint)(((i - t) * kw + 0x00800080 >> 8) + t) & 0x00ff00ff;
					uint p = (uint)(((j - u) * kw + 0x00800080 >> 8) + u) & 0x00ff00ff;

					// Writing in place means the left neighbour is already blended, so the blur
					// smears along each row.
					this.data[index] = (o | (p << 8));
                }
            }

            Tao.OpenGl.Gl.glTexImage2D(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0, Tao.OpenGl.Gl.GL_RGBA, width, height, 0, Tao.OpenGl.Gl.GL_RGBA, Tao.OpenGl.Gl.GL_UNSIGNED_INT_8_8_8_8, this.data);
            return 0;
        }

        #endregion << Functions >>
    }
}
