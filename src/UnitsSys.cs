/*
 * Base for unit systems that track their units in one UnitProfiles container, unitsInVillage,
 * grouped by type and level. Subclasses pass a move TID through the constructor and may override
 * the virtual removal and clearing methods. moveUnitsTo and removeAnyUnits(UnitProfiles) call the
 * virtual single-type removal, so they reach those overrides.
 */
using System.Collections.Generic;

public abstract class UnitsSys {
  /// <summary>
  /// Rest of the units, type name:UnitPrototypeData
  /// </summary>
  protected UnitProfiles unitsInVillage;
  /// <summary>
  /// Move type used when subclasses build moves; SupportSys assigns it to moveInfo.moveTID.
  /// </summary>
  protected TID moveTid;

  protected UnitsSys(TID moveTid) {
    this.moveTid = moveTid;
    this.unitsInVillage = new UnitProfiles();
  }

  /**
  * Equivalent to TotalArmyCount
  */
  private int getUnitsCount() {
    return unitsInVillage.getUnitCount();
  }

  public int getTotalArmyCount() {
    return getUnitsCount();
  }

  public int getHousingSpaceAllUnits() {
    int count = 0;
    // The null guard makes a missing container count as 0 housing space.
    if (unitsInVillage != null) {
      count = unitsInVillage.getHousingSpace();
    }
    return count;
  }

  public IIterator getCurUnitsIter() {
    return unitsInVillage.getIterator();
  }


  public UnitProfiles getUnitProfiles() {
    return unitsInVillage;
  }

  public UnitProfiles getAllProfiles() {
    // Builds a separate container entry by entry, unlike getUnitProfiles and getContainer, which
    // return the live one.
    UnitProfiles retVal = new UnitProfiles();
    {
      UnitProfiles.UnitPrototypeData v;
      for (int i = 0; i < this.unitsInVillage.getUnitPrototypes().Count; i++) {
        v = this.unitsInVillage.getUnitPrototypes()[i];
        retVal.addUnitsInFirstGroupOfType(v.tid, v.level, (int)v.count);
      }
    }
    return retVal;
  }

  public virtual void removeAnyUnits(UnitProfiles unitProfiles) {
    IList<UnitProfiles.UnitPrototypeData> uphArr = unitProfiles.getUnitPrototypes();
    int i = uphArr.Count;
    // Each entry goes through the virtual single-type overload, so a subclass's cleanup runs for
    // every type and level.
    while (i-- > 0) {
      removeAnyUnits(uphArr[i].tid, uphArr[i].level, (int)uphArr[i].count);
    }
  }

  public virtual void removeAnyUnits(TID tid, int level, int removeCount) {
    unitsInVillage.removeUnits(tid, level, removeCount);
  }

  public virtual void clearUnitsThatAreInVillage() {
    unitsInVillage.clear();
  }

  public virtual void removeAllInVillage() {
    clearUnitsThatAreInVillage();
  }

  public UnitProfiles getContainer() {
    return unitsInVillage;
  }

  /// <summary>
  /// Moves the units given to the given dest sys, ie: mobile to support, ant on...
  /// </summary>
  /// <param name="unitsToMove">Units to move.</param>
  /// <param name="destSys">Destination sys.</param>
  public void moveUnitsTo(UnitProfiles unitsToMove, UnitsSys destSys) {
    IIterator it = unitsToMove.getIterator();
    while (it.hasNext()) {
      UnitProfiles.UnitPrototypeData vi = (UnitProfiles.UnitPrototypeData)it.next();
      // Adds directly to the destination's live container, bypassing its virtual hooks, then
      // removes the units from this system through the virtual removeAnyUnits.
      destSys.getUnitProfiles().addUnitsInFirstGroupOfType(vi.tid, vi.level, (int)vi.count);
      this.removeAnyUnits(vi.tid, vi.level, (int)vi.count);
    }
  }

  public virtual void dispose() {

  }

  public IList<UnitProfiles.UnitPrototypeData> getTotalArmyPrototypes() {
    // Returns a new list, so adding or removing entries in it leaves the container's own list
    // unchanged.
    List<UnitProfiles.UnitPrototypeData> retVal = new List<UnitProfiles.UnitPrototypeData>();

    retVal.AddRange(unitsInVillage.getUnitPrototypes());

    return retVal;
  }
}
