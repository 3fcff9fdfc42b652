/*
 * Unity atlas data that keeps a Material and supplies UnityTextureData, borrowed through
 * BaseObject, as its texture data; clearing drops the material.
 */
namespace DragonBones
{
    public class UnityTextureAtlasData : TextureAtlasData
    {
        public UnityEngine.Material texture;

        public UnityTextureAtlasData() : base()
        {
        }

        protected override void _onClear()
        {
            base._onClear();

            this.texture = null;
        }
        /// <inheritDoc/>

        public override TextureData GenerateTextureData()
        {
            return BaseObject.BorrowObject<UnityTextureData>();
        }
    }
}
