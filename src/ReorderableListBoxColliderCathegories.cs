/*
 * Fills the collider list from the box colliders under the given transforms, inactive ones
 * included, the first time list is read. It sorts the list on the first read and on the first read
 * after each new assignment. The sort puts categories that come later in orderOfCathegories first,
 * then higher ordering values, then names in descending order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReorderableListBoxColliderCathegories: ReorderableListBoxCollider
{
    public Transform[] objects;
    public SwipeAction.Cathegory[] orderOfCathegories;

    protected bool filled;
    protected bool doFilter= true;

    public override List<BoxCollider> list
    {
        get
        {
            // Filling happens once; when objects is null, the list is used as assigned.
            if (!filled && objects != null)
            {
                addObjects();
            }
            // Items added after a sort keep their place until the list is assigned again.
            if (doFilter)
            {
                filter();
            }
            return realList;
        }
        set
        {
            doFilter= true;
            realList= value;}
    }

    protected void addObjects()
    {
        foreach (Transform subList in objects)
        {
            realList.AddRange(subList.GetComponentsInChildren<BoxCollider>(true));
        }
        filled= true;
    }

    protected int comparer(BoxCollider b1, BoxCollider b2)
    {
        // Every collider in the list must carry an ObjectViewerInfo, whose category and ordering
        // drive the sort.
        ObjectViewerInfo i1= b1.GetComponent<ObjectViewerInfo>();
        ObjectViewerInfo i2= b2.GetComponent<ObjectViewerInfo>();
        // A category missing from the order gets -1 and sorts last; with order [A, B], B comes
        // before A, and A comes before unlisted ones.
        int cat1= Array.IndexOf(orderOfCathegories, i1.swipeCathegory);// From less to more
        int cat2= Array.IndexOf(orderOfCathegories, i2.swipeCathegory);// From less to more
        
        int compCat= cat2.CompareTo(cat1);
        if (compCat == 0)
        {
            compCat= i2.ordering.CompareTo(i1.ordering);
        }
        if (compCat == 0)
        {
            return string.Compare(b2.name, b1.name);
        }
        return compCat;
    }

    protected void filter()
    {
        realList.Sort(comparer);
        doFilter= false;
    }
}
