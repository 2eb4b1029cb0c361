// Stand-in for the NativeShare plug-in, the phone's share sheet: it prints what would be shared.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void Share(string subject, string path, string url, string title)
    {
        Console.WriteLine("Share: " + subject + ", " + path);
    }
}
