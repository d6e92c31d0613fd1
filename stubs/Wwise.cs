// Stand-in for the audio middleware's engine integration (AK.Wwise), which no registry serves:
// only the type that the scripts name. It plays no sound.
namespace AK.Wwise
{
	public class Switch
	{
	}
}
