/*
 * Holds one event row: an action string, an integer count and action data text.
 */
using System;

public class EventModel : BaseModel<EventModel>
{
    public string Action;
    public int ActionCount;
    public string ActionData;
}
