/*
 * Single entry point, implemented by Run, that starts the window flow.
 */
namespace SystemFramework
{
   public interface IRunSystem
    {
        void RunSystem();
    }
}
