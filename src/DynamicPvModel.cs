/*
 * Declares a serializable row model with no fields or methods.
 */
using System;

[Serializable]
public class DynamicPvModel : BaseModel<DynamicPvModel>
{
}
