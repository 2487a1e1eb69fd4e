/*
 * Pairs a 3D position with a 3D texture coordinate, six floats in all.
 */
namespace Meltavex.PACS.Graphics
{
    public struct Vertex6
    {
        public Vector3 Position;
        public Vector3 TextureCoordinate;

        public Vertex6( Vector3 position, Vector3 texCoor )
        {
            this.Position = position;
            this.TextureCoordinate = texCoor;
        }

        /// <summary>
        /// Uses one vector as both position and texture coordinate, so texture space matches the
        /// position exactly.
        /// </summary>
        public Vertex6( Vector3 positionAndTexCoord )
        {
            this.Position = positionAndTexCoord;
            this.TextureCoordinate = positionAndTexCoord;
        }

        public Vertex6( float x, float y, float z )
        {
            var pos = new Vector3(x,y,z);
            this.Position = pos;
            this.TextureCoordinate = pos;
        }

        /// <summary>
        /// 2D form: z and the third texture component w are both set to 0.
        /// </summary>
        public Vertex6( float x, float y, float u, float v )
        {
            this.Position = new Vector3(x,y,0);
            this.TextureCoordinate = new Vector3(u,v,0);
        }

        public Vertex6( float x, float y, float z, float u, float v, float w )
        {
            this.Position = new Vector3(x,y,z);
            this.TextureCoordinate = new Vector3(u,v,w);
        }
    }
}
