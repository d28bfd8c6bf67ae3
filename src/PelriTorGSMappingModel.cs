/*
 * Serializable data row pairing a name with document, sheet and URL values and a server-only flag.
 */
using System;

[Serializable()]
public class PelriTorGSMappingModel : BaseModel<PelriTorGSMappingModel>
{
    public string Name;
    public string DocId;
    public string SheetId;
    public string Url;
    public bool ServerOnly;
}
