/*
 * The receiver that MsgFacade calls for every message sent.
 */
using System;

public interface MsgMediator
{
    void handleMsg(MsgFacade.MsgType msgId, object body, Action action);
}
