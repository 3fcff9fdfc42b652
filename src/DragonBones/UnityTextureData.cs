/*
 * Unity texture data that adds no state; clearing only runs the base reset.
 */
namespace DragonBones
{
    public class UnityTextureData : TextureData
    {
        public UnityTextureData() : base()
        {
        }

        protected override void _onClear()
        {
            base._onClear();
        }
    }
}
