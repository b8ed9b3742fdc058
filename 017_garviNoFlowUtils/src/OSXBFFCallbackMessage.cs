/*
 * A Message that pairs a browse-for-file response with an Action taking that response type; the
 * constructor stores both in public fields.
 */
using System;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.Services;

namespace garviNo.FlowUtils
{
  public class OSXBFFCallbackMessage : Message
  {
    public Action<BrowseForFileResponseObj> callback;
    public BrowseForFileResponseObj response;

    public OSXBFFCallbackMessage(Action<BrowseForFileResponseObj> callbck, BrowseForFileResponseObj resp)
    {
      callback = callbck;
      response = resp;
    }
      
  }

}
