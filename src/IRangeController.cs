/*
 * Declares a callback through which an implementer receives a RangeController.
 */
using UnityEngine;

public interface IRangeController {
    void setRangeController(RangeController rangeControllre);
}
