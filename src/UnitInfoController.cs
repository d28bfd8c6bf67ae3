/*
 * Keeps an ordered list of unit records (ID, type, level, dead flag) for a group and answers
 * counting, grouping, housing and lookup queries with linear scans. New records go at the end, and
 * the find and index methods scan from the end, so among several matches the most recently added
 * one wins; removeUnitInfo by ID scans forward instead. In the find and index methods, a level of
 * 0 or below means any level. clone copies the records into new UnitInfo objects, while the
 * getters that return lists hand back the same record objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitInfoController
{
     public List<UnitInfo> unitInfos;

     public UnitInfoController ()
     {
          this.unitInfos = new List<UnitInfo> ();
     }

     /// <summary>
     /// Adding the unit infos with all the parameters, at a position 
     /// IMPORTANT! the units are added at the last index
     /// </summary> 
     public void addUnitInfo (int ID, TID unitTID, int level)
     {
          unitInfos.Add (new UnitInfo (ID, unitTID, level));
     }

     public bool containsTID (TID unitTID)
     {
          int __elementsCount = unitInfos.Count;
          for (int i = 0; i < __elementsCount; i++)
          {
               if (unitInfos [i].unitTID == unitTID)
                    return true;
          }
          return false;
     }

     /// <summary>
     /// Counts records that match both type and level exactly; a level of 0 is matched literally
     /// here, unlike in the find methods.
     /// </summary>
     public int getCount (TID unitTID, int level)
     {
          int __counter = 0;
          int __elementsCount = unitInfos.Count;
          for (int i = 0; i < __elementsCount; ++i)
          {
               if (unitInfos [i].unitTID == unitTID)
                    if (unitInfos [i].level == level)
                         ++__counter;
          }
          return __counter;
     }

     public int getCount (TID unitTID)
     {
          int __counter = 0;
          int __elementsCount = unitInfos.Count;
          for (int i = 0; i < __elementsCount; ++i)
          {
               if (unitInfos [i].unitTID == unitTID)
                    ++__counter;
          }
          return __counter;
     }

     public int getCount ()
     {
          return unitInfos.Count;
     }

     /// <summary>
     /// Gets the housing space. In GUIs this will be used to determine if any unit can be put into a certain position
     /// </summary>
     public int getHousingSpace ()
     {
          int __housingSpaceCount = 0;

          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               TID __unitTID = unitInfos [i].unitTID;
               int __level = unitInfos [i].level;
               int __housingSpace = UnitModel.getByTID (__unitTID, __level).HousingSpace;
               __housingSpaceCount += __housingSpace;
          }
          return __housingSpaceCount;
     }

     /// <summary>
     /// Gets the total units depending on map representation. This will be the count that will be used to Instantiate units on the map
     /// </summary>
     public int getTotalUnitsDependingOnMapRepresentation ()
     {
          float __unitsWeightSum = 0;
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               TID __unitTID = unitInfos [i].unitTID;
               int __level = unitInfos [i].level;
               UnitModel __unitModel = UnitModel.getByTID (__unitTID, __level);
               __unitsWeightSum += 1.0f / __unitModel.MapRepresentation;
          }
          return Mathf.CeilToInt (__unitsWeightSum);
     }

     /// <summary>
     /// Returns a new list that holds the same UnitInfo objects, so changing one of them changes
     /// the controller's record.
     /// </summary>
     public IList<UnitInfo> getDeadUnits ()
     {
          IList<UnitInfo> __dead = new List<UnitInfo> ();
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               if (unitInfos [i].dead)
               {
                    __dead.Add (unitInfos [i]);
               }
          }
          return __dead;
     }

     /// <summary>
     /// Gets a list with TIDs used by this group
     /// </summary>
     public List<TID> getTIDs ()
     {
          List<TID> __TIDs = new List<TID> ();
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; i++)
          {
               if (!__TIDs.Contains (unitInfos [i].unitTID))
                    __TIDs.Add (unitInfos [i].unitTID);
          }
          return __TIDs;
     }

     /// <summary>
     /// Gets the unit infos by unit TID.
     /// </summary>
     public IDictionary<TID, List<UnitInfo>> getUnitInfosByTID ()
     {
          IDictionary<TID, List<UnitInfo>> __unitInfosByTID = new Dictionary<TID, List<UnitInfo>> (6); // TIDs
          int __unitInfosCount = unitInfos.Count;
          List<UnitInfo> __unitInfosContainterForSameTIDs = null;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               if (!__unitInfosByTID.TryGetValue (unitInfos [i].unitTID, out __unitInfosContainterForSameTIDs))
               {
                    __unitInfosContainterForSameTIDs = new List<UnitInfo> (20);
                    __unitInfosByTID.Add (unitInfos [i].unitTID, __unitInfosContainterForSameTIDs);
               }
               __unitInfosContainterForSameTIDs.Add (unitInfos [i]);
          }

          return __unitInfosByTID;
     }

     /// <summary>
     /// Returns the distinct levels of one type in first-seen order.
     /// </summary>
     public IList<int> getLevelsOfTID (TID TID)
     {
          IList<int> __levelsOutput = new List<int> ();
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               if (TID == unitInfos [i].unitTID)
                    if (!__levelsOutput.Contains (unitInfos [i].level))
                         __levelsOutput.Add (unitInfos [i].level);
          }
          return __levelsOutput;
     }

     /// <summary>
     /// Removes the unit info of the ID requested.
     /// </summary>
     public bool removeUnitInfo (int ID)
     {
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               if (unitInfos [i].ID == ID)
               {
                    unitInfos.RemoveAt (i);
                    return true;
               }
          }
          return false;
     }

     /// <summary>
     /// An index outside the list throws ArgumentOutOfRangeException.
     /// </summary>
     public void removeUnitInfoAt (int indx)
     {
          unitInfos.RemoveAt (indx);
     }

     public void removeAllUnitInfosTID (TID unitTID)
     {
          // Iterates backwards, so a removal never shifts an unchecked entry into the current
          // index.
          for (int i = unitInfos.Count - 1; i >= 0; --i)
          {
               if (unitInfos [i].unitTID == unitTID)
               {
                    unitInfos.RemoveAt (i);
               }
          }
     }

     /// <summary>
     /// Removes the last unit info with the given TID and level
     /// </summary>
     public bool removeAnyUnitInfo (TID unitTID, int level)
     {
          // Searches from the end, so the newest record with this exact type and level is removed
          // first.
          for (int i = unitInfos.Count - 1; i >= 0; --i)
          {
               if (unitInfos [i].unitTID == unitTID)
                    if (unitInfos [i].level == level)
                    {
                         unitInfos.RemoveAt (i);
                         return true;
                    }
          }
          return false;
     }

     public UnitInfo findUnitInfo (int unitID)
     {
          UnitInfo __unitInfo = null;
          // Scans from the end and returns null when no record has this ID.
          for (int i = unitInfos.Count - 1; i >= 0; --i)
          {
               if (unitInfos [i].ID == unitID)
               {
                    __unitInfo = unitInfos [i];
                    break;
               }
          }
          return __unitInfo;
     }

     public UnitInfo findAnyUnitInfo (TID unitTID, int level = -1)
     {
          UnitInfo __unitInfo = null;
          int __i = unitInfos.Count - 1;
          // Only a positive level filters; the default -1, 0 or any other negative value accepts
          // any level. The result is null if nothing matches.
          bool __shouldCheckLevelOfThisInfo = level > 0;
          for (; __i >= 0; --__i)
          {
               if (unitInfos [__i].unitTID == unitTID)
               {
                    if (__shouldCheckLevelOfThisInfo)
                    {
                         if (unitInfos [__i].level == level)
                         {
                              __unitInfo = unitInfos [__i];
                              break;
                         }
                    } else
                    {
                         __unitInfo = unitInfos [__i];
                         break;
                    }
               }
          }
          return __unitInfo;
     }

     public int indxOfAnyUnitInfo (TID unitTID, int level = -1)
     {
          int __indx = -1;
          int __i = unitInfos.Count;
          // The post-decrement starts the scan at the last index and stops after index 0; -1 means
          // no match.
          while (__i-- > 0)
          {
               if (unitInfos [__i].unitTID == unitTID)
               {
                    if (level > 0)
                    {
                         if (unitInfos [__i].level == level)
                         {
                              __indx = __i;
                              break;
                         }
                    } else
                    {
                         __indx = __i;
                         break;
                    }
               }
          }
          return __indx;
     }

     public int indxOfAnyUnitInfoAlive (TID unitTID, int level = -1)
     {
          int __indx = -1;
          int __i = unitInfos.Count;
          while (__i-- > 0)
          {
               if (unitInfos [__i].unitTID == unitTID)
               {
                    // Dead records are skipped, so this can return -1 even when getCount finds the
                    // type.
                    if (!unitInfos[__i].dead)
                    {
                         if (level > 0)
                         {
                              if (unitInfos [__i].level == level)
                              {
                                   __indx = __i;
                                   break;
                              }
                         } else
                         {
                              __indx = __i;
                              break;
                         }
                    }
               }
          }
          return __indx;
     }

     public UnitInfo getUnitInfo (int indx)
     {
          return unitInfos [indx];
     }

     public IIterator getUnitInfoIterator ()
     {
          // The iterator reads the live list, so adding or removing records while iterating
          // changes what it yields.
          return new UnitInfoIterator (unitInfos);
     }

     public void clear ()
     {
          unitInfos.Clear ();
     }

     public UnitInfoController clone ()
     {
          UnitInfoController __weaponIDController = new UnitInfoController ();
          int __unitInfosCount = unitInfos.Count;
          for (int i = 0; i < __unitInfosCount; ++i)
          {
               __weaponIDController.addUnitInfo (unitInfos [i].ID, unitInfos [i].unitTID, unitInfos [i].level);
               // addUnitInfo appends, so the last index holds the record just added; its dead flag
               // is copied because the constructor leaves it false.
               __weaponIDController.unitInfos [__weaponIDController.unitInfos.Count - 1].dead = unitInfos [i].dead;
          }
          return __weaponIDController;
     }

     public class UnitInfo
     {
          public int ID;
          public TID unitTID;
          public int level;
          public bool dead;

          public UnitInfo (int ID, TID unitTID, int level)
          {
               this.ID = ID;
               this.unitTID = unitTID;
               this.level = level;
          }
     }

     public class UnitInfoIterator : IIterator
     {
          IList<UnitInfo> group;
          int position;

          public UnitInfoIterator (IList<UnitInfo> group)
          {
               this.group = group;
               this.position = 0;
          }

          public bool hasNext ()
          {
               return position < group.Count;
          }

          /// <summary>
          /// Does no bounds check, so call hasNext first; reading past the end makes the list
          /// indexer throw.
          /// </summary>
          public System.Object next ()
          {
               System.Object obj = group [position];
               ++position;
               return obj;
          }
     }

}
