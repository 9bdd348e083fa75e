/*
 * Fetches the activity's cache and files directory paths from Java through JNI; the telemetry code
 * builds its save-file path on the files directory. Both methods attach the thread, read
 * UnityPlayer's static currentActivity, call a String-returning method on it by name, copy the
 * characters into a managed string and release the Java buffer.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class AndroidUtils 
{
    public static string GetCacheDir()
    {
        // JNI calls are only valid on a thread attached to the Java VM, so this comes before any
        // lookup.
        JavaVM.AttachCurrentThread();
        IntPtr unityPlayer = JNI.FindClass("com/unity3d/player/UnityPlayer");
        int activityID = JNI.GetStaticFieldID(unityPlayer, "currentActivity", "Landroid/app/Activity;");
        IntPtr activity = JNI.GetStaticObjectField(unityPlayer, activityID);
        IntPtr activityClass = JNI.FindClass("com/ObsaRio/RocketBunnies/RocketBunniesActivity");
        int getActivityCacheDirID = JNI.GetMethodID(activityClass, "getActivityCacheDir", "()Ljava/lang/String;");
        IntPtr dir_object = JNI.CallObjectMethod(activity, getActivityCacheDirID);
        IntPtr dir_c_ptr = JNI.GetStringUTFChars(dir_object, 0);
        // The copy must be made before the release below, because the native pointer is not valid
        // after it.
        string dir = Marshal.PtrToStringAnsi(dir_c_ptr);
        JNI.ReleaseStringUTFChars(dir_object, dir_c_ptr);
        return dir;
    }


    public static string GetFilesDir()
    {
        JavaVM.AttachCurrentThread();
        IntPtr unityPlayer = JNI.FindClass("com/unity3d/player/UnityPlayer");
        int activityID = JNI.GetStaticFieldID(unityPlayer, "currentActivity", "Landroid/app/Activity;");
        IntPtr activity = JNI.GetStaticObjectField(unityPlayer, activityID);
        IntPtr activityClass = JNI.FindClass("com/ObsaRio/RocketBunnies/RocketBunniesActivity");
        int getActivityFilesDirID = JNI.GetMethodID(activityClass, "getActivityFilesDir", "()Ljava/lang/String;");
        IntPtr dir_object = JNI.CallObjectMethod(activity, getActivityFilesDirID);
        IntPtr dir_c_ptr = JNI.GetStringUTFChars(dir_object, 0);
        string dir = Marshal.PtrToStringAnsi(dir_c_ptr);
        JNI.ReleaseStringUTFChars(dir_object, dir_c_ptr);
        return dir;
    }

}
