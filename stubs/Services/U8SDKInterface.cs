// Stand-in for the ad SDK's callback interface: holds the rewarded-video callback that the
// SDKManager stand-in answers through ("1" means the video was watched).
using System;

public class U8SDKInterface
{
    public static U8SDKInterface Instance { get; } = new U8SDKInterface();

    public Action<string> OnRewardVideo;
}
