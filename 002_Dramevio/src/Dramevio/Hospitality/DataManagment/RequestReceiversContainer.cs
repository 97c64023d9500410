/*
 * Holds a list of receivers. Add merges another container's receivers into this one and ignores a
 * null or empty container. The list reference is readonly, but its contents can still change.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.DataManagment;

namespace Dramevio.Hospitality.DataManagment
{
    [Serializable]
    public class RequestReceiversContainer
    {
        public readonly List<IReceiver> receivers;

        public RequestReceiversContainer()
        {
            receivers = new List<IReceiver>();
        }

        public void Add(RequestReceiversContainer receiversContainer)
        {
            if (receiversContainer == null)
                return;
            if (receiversContainer.receivers.Count > 0)
                receivers.AddRange(receiversContainer.receivers);
        }
    }
}
