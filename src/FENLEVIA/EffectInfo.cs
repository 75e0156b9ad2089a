/*
 * Pairs an effect instance with its type, so the completion callback can find the pool the
 * instance goes back to.
 */
namespace FENLEVIA
{
    public class EffectInfo
    {
        public EffectBase effect;
        public EffectType effectType;
    }
}
