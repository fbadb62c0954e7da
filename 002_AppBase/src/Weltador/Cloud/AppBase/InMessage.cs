/*
 * Receives a batch of incoming mobile messages as child resources and replays them to the server
 * in one ServerCommandCollection, ordered by message id. Each child that implements
 * IInMessageHelper gets this message's device id when one is set, then adds its own server call.
 * Other children are skipped.
 */
using System;
using System.Collections.Generic;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using System.Collections;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.AppBase
{
    public abstract class InMessage : ObjectModel.Resource
    {
        public String __device_id { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            SortedList<long, IInMessageHelper> inEvents = new SortedList<long, IInMessageHelper>();
            foreach(IEnumerable childResource in GetChildResources())
            {
               foreach(Resource res in childResource)
               {
                  IInMessageHelper inMessageHelperRes = res as IInMessageHelper;
                  if (inMessageHelperRes != null)
                  {
                     if(__device_id != null)
                     {
                        inMessageHelperRes.SetDeviceId(__device_id);
                     }
                     // SortedList orders the calls by ascending message id and throws
                     // ArgumentException when two children share an id.
                     inEvents.Add(inMessageHelperRes.GetMessageId(), inMessageHelperRes);
                  }
               }
            }
            if (inEvents.Count > 0)
            {
                ServerCommandCollection commands = new ServerCommandCollection("Messages");
                foreach (KeyValuePair<long, IInMessageHelper> inEventPair in inEvents)
                {
                    commands.AddServerCall(inEventPair.Value.CreateServerCall());
                }
                ExecuteServerCommands(commands);
                return new ResourceList();
            }
            else
            {
                // Reached when no child implements IInMessageHelper, which includes a request with
                // no children at all.
                throw new CloudResourceException(CloudResourceException.ErrorType.DataConstraintException, "Invalid resource name in InMessage");
            }
        }
    }
}
