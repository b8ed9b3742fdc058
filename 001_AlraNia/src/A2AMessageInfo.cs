/*
 * Data for one received message; the string fields start empty rather than null, and sentTime
 * starts at its default.
 */
using System;

namespace AlraNia {
public class A2AMessageInfo {
    public String sourceUserId = String.Empty;
    public String messageContent = String.Empty;
    public DateTime sentTime;
    public String messageId = String.Empty;
    public String messageType = String.Empty;

    public A2AMessageInfo() {
    }
}
}
