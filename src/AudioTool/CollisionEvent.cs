/*
 * Names the four trigger and collision events, each as an enter or an exit.
 */
namespace AudioTool
{
    public enum CollisionEvent
    {
        OnTriggerEnter,
        OnTriggerExit,
        OnCollisionEnter,
        OnCollisionExit
    }
}
