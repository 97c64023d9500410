/*
 * Loads a text resource through the base receiver and deserializes it into TDataStructure, using
 * the dynamic or the plain deserializer chosen at construction. Register lets the base register
 * the raw resource first, then parses its text unless Discard has already supplied a result;
 * either way OnProcessed receives the final Result.
 */
using System;
using Dramevio.Common.Utils;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ResourceJsonReceiver<TDataStructure> : ResourceReceiver where TDataStructure : class
    {
        private bool _isDynamic;
        private bool _isDiscarded;
        public Action<TDataStructure> OnProcessed;

        protected ResourceJsonReceiver(string resourceName, string path, bool isDynamic = false)
            : base(resourceName, path, ResourceType.Text)
        {
            _isDynamic = isDynamic;
        }

        public ResourceJsonReceiver(ResourceDescriptor info, bool isDynamic = false) : base(info)
        {
            _isDynamic = isDynamic;
        }

        public TDataStructure Result { get; private set; }

        /// <summary>
        /// Discard sets Result directly and blocks the later parse in Register; a second call only
        /// logs a warning and keeps the first result.
        /// </summary>
        protected void Discard(TDataStructure result, bool executeCallback = true)
        {
            if (_isDiscarded)
            {
                Debug.LogWarning("Attempt to discard already discarded json parse!");
                return;
            }
            _isDiscarded = true;
            Result = result;
            if (OnProcessed != null && executeCallback) OnProcessed(Result);
        }

        public override void Register()
        {
            base.Register();

            if (_isDiscarded) return;
            SetResult(_resource.DataAsString);
        }

        private void SetResult(string value)
        {
            // When the text is null, Result keeps its previous value but OnProcessed still fires
            // with it.
            if (value != null) Result = _isDynamic ? value.DeserializeDynamicFromString<TDataStructure>() : value.DeserializeFromString<TDataStructure>();
            if (OnProcessed != null) OnProcessed(Result);
        }
    }
}
