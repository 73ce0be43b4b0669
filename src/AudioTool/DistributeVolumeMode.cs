/*
 * Declares two modes for distributing volume: UpToMaxDb and UpToMaxDbEvaluation.
 */
namespace AudioTool
{
    public enum DistributeVolumeMode
    {
        UpToMaxDb,
        UpToMaxDbEvaluation
    }
}
