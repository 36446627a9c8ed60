// The scenes are not files: the host builds each scene's objects, components and wired fields as the scene would hold them.
using UnityEngine;

public static class Scenes
{
    public static void Build(string name)
    {
        switch (name)
        {
            default: Debug.Log("host: scene " + name + " cannot be built yet"); break;
        }
    }
}
