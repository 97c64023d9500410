/*
 * Defines the serializable data sent as user feedback. A FeedbackReport holds a list of
 * FeedbackData, each carrying the text, the app version, a ContextInfo and a DeviceInfo.
 * DeviceInfo reads Unity's SystemInfo in its constructor, so building a FeedbackData takes a
 * snapshot of the running device at that moment. FeedbackRequest wraps these objects and
 * serializes the whole report to JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Dramevio.Common.Requests.Remote
{
    [System.Serializable]
    public class DeviceInfo {
        public string operatingSystem;
        public string deviceModel;
        public string graphicsDeviceName;
        public string graphicsDeviceVersion;

        public int maxTextureSize;
        public int systemMemorySize;
        public int graphicsMemorySize;

        public bool graphicsMultiThreaded;

        public int processorCount;
        public string processorName;

        public bool supports3DTextures;
        public bool supportsRenderTextures;
        public int supportedRenderTargetCount;

        /// <summary>
        /// Each value is copied from SystemInfo when the object is built, so later changes on the
        /// device are not reflected.
        /// </summary>
        public DeviceInfo() {
            operatingSystem = SystemInfo.operatingSystem;
            deviceModel = SystemInfo.deviceModel;

            graphicsDeviceName = SystemInfo.graphicsDeviceName;
            graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;

            maxTextureSize = SystemInfo.maxTextureSize;
            systemMemorySize = SystemInfo.systemMemorySize;
            graphicsMemorySize = SystemInfo.graphicsMemorySize;

            graphicsMultiThreaded = SystemInfo.graphicsMultiThreaded;

            processorCount = SystemInfo.processorCount;
            // The processorName field is filled from SystemInfo.processorType.
            processorName = SystemInfo.processorType;

            supports3DTextures = SystemInfo.supports3DTextures;
            supportedRenderTargetCount = SystemInfo.supportedRenderTargetCount;
        }
    }

    [Serializable]
    public class ContextInfo
    {
        public string appName;

        public ContextInfo(string appName) {
            this.appName = appName;
        }
    }

    [Serializable]
    public class FeedbackData {
        public string appVersion;
        public string content;
        public DeviceInfo deviceInfo;
        public ContextInfo contextInfo;

        /// <summary>
        /// Without a context, the app name is the literal "Unknown".
        /// </summary>
        public FeedbackData(string content, string appVersion) : this(content, appVersion, new ContextInfo("Unknown")) {
        }

        public FeedbackData(string content, string appVersion, ContextInfo contextInfo) {
            this.content = content;
            this.appVersion = appVersion;
            this.contextInfo = contextInfo;
            // A fresh DeviceInfo is created for every feedback entry, even when several entries
            // are sent together.
            deviceInfo = new DeviceInfo();
        }
    }

    [Serializable]
    public class FeedbackReport {
        public List<FeedbackData> userFeedbacks;
    }
}
