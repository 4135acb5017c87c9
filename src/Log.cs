/*
 * Manages a log sprite that has two cap sprites at its ends and can carry one branch sprite, all
 * parented under the same transform. Create instantiates the log prefab and records the parent.
 * Start then builds the caps and snaps them to the log's edges. GenerateBranch places a branch at
 * a random spot inside the caps and the camera view, avoiding a given x range. The branch's offset
 * from the log's top-left is stored, so UpdatePositions can move the caps and branch along
 * whenever the log moves.
 */
using UnityEngine;
using System;

public class Log : MonoBehaviour
{
    GameObject leftCap;
    GameObject rightCap;
    GameObject branch;

    /// <summary>
    /// These offsets are measured from the log's top and left edges rather than stored as world
    /// positions, so the branch follows the log when it moves.
    /// </summary>
    float distanceFromTop;
    float distanceFromLeft;

    public bool valid = true;

    /// <summary>
    /// One random source is shared by every log. It decides the branch flip, its height and its x
    /// position.
    /// </summary>
    static readonly System.Random rand = new System.Random();

    Transform parent;

    /// <summary>
    /// The log is drawn at sorting order 1, the caps at 2 and the branch at 3, so the branch is
    /// drawn over the caps and the caps over the log. The parent is stored here so it is already
    /// set when Start builds the caps.
    /// </summary>
    public static Log Create(Transform parent)
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Log"));
        go.AddComponent<Log>();
        go.GetComponent<SpriteRenderer>().sortingOrder = 1;
        go.GetComponent<Log>().parent = parent;
        return go.GetComponent<Log>();
    }

    // Use this for initialization
    void Start()
    {
        GenerateCaps();
        UpdatePositions();
    }

    public void Destroy() 
    { 
        GameObject.Destroy(gameObject);
        // Caps are always created in pairs, so a non-null left cap means the right cap exists too.
        if (leftCap != null)
        {
            GameObject.Destroy(leftCap);
            GameObject.Destroy(rightCap);
        }

        if (branch != null)
        {
            GameObject.Destroy(branch);
        }
    }

    public void GenerateCaps()
    {
        // This guard lets GenerateCaps run more than once, from Start and from GenerateBranch,
        // without making duplicate caps.
        if (leftCap != null) { return; }

        leftCap = (GameObject)GameObject.Instantiate(Resources.Load("leftCap"));
        rightCap = (GameObject)GameObject.Instantiate(Resources.Load("rightCap"));

        leftCap.transform.parent = parent;
        rightCap.transform.parent = parent;
        gameObject.transform.parent = parent;

        leftCap.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder + 1;
        rightCap.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder + 1;
    }

    public void GenerateBranch(float minXExclude, float maxXExclude)
    {
        // The caps must exist and sit at the log's current edges before their edges are read as
        // bounds below.
        GenerateCaps();
        UpdatePositions();

        branch = (GameObject)GameObject.Instantiate(Resources.Load("branch"));

        branch.GetComponent<SpriteRenderer>().sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder + 2;

        branch.transform.parent = parent;

        if (rand.Next(2) > 0)
        {
            branch.ScaleScaleX(-1.0f);
        }

        // The branch sits anywhere from the log's top down to half its height.
        distanceFromTop = (float)rand.NextDouble() * (gameObject.GetHeight() / 2.0f);

        // The usable range is the overlap of the span between the caps and the camera's visible
        // width. With the left cap's right edge at -3 and the camera's MinX at -4, minX is -3.
        float minX = Mathf.Max(leftCap.GetRight(), Camera.main.MinX());
        float maxX = Mathf.Min(rightCap.GetLeft(), Camera.main.MaxX());

        float x = ((float)rand.NextDouble() * (maxX - minX)) + minX;

        // An x inside the open exclusion range is moved by that range's width in a random
        // direction. With a range of (1, 2), x = 1.5 becomes 0.5 or 2.5.
        if (x > minXExclude && x < maxXExclude)
        {
            float distance = (maxXExclude - minXExclude);

            if (rand.Next(2) == 0)
            {
                x = x - distance;
            }
            else
            {
                x = x + distance;
            }
        }

        distanceFromLeft = x - gameObject.GetLeft();

        UpdateBranchPosition();
    }

    void UpdateBranchPosition()
    {
        branch.SetX(gameObject.GetLeft() + distanceFromLeft);
        branch.SetBottom(gameObject.GetTop() - distanceFromTop);
    }

    /// <summary>
    /// Does nothing until the caps exist. The caps are resized to the log's height, aligned with
    /// its y, and placed at its left and right edges. The branch is then resized and moved by its
    /// stored offsets.
    /// </summary>
    public void UpdatePositions()
    {
        if (leftCap == null || rightCap == null) { return; }

        leftCap.SetHeight(gameObject.GetHeight(), true);
        rightCap.SetHeight(gameObject.GetHeight(), true);

        leftCap.SetY(gameObject.GetY());
        rightCap.SetY(gameObject.GetY());

        leftCap.SetX(gameObject.GetLeft());
        rightCap.SetX(gameObject.GetRight());

        if (branch == null) { return; }

        branch.SetHeight(gameObject.GetHeight(), true);
        UpdateBranchPosition();
    }
}
