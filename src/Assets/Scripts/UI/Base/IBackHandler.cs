/*
 * Implemented by UI elements that react to a back action through OnBack.
 */
namespace TerraScape.UI
{
    public interface IBackHandler
    {
        void OnBack();
    }
} // namespace TerraScape.UI
