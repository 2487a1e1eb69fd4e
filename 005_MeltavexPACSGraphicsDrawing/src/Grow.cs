/*
 * Grows and analyses voxel regions in a 3D image read through an ImageSampler, using short-integer
 * voxel coordinates and sparse bitstreams as sets. Seed and start pixels come from grid scans and
 * breadth-first searches; the surface-hugging grows then walk a cavity along a coarse grid, switch
 * to one-pixel steps next to walls, and record what they read in caller-owned sampled and inside
 * bitstreams. FillSparceRegion turns those records into a solid mask, the distance methods give
 * inside pixels a squared distance to an edge pixel, and the Dijkstra methods store a parent
 * offset and path length per pixel. The branch methods walk those parents into a tree of paths,
 * while the mask helpers turn 26-neighbour bit masks into normals and the writers dump
 * intermediate volumes to files.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using Meltavex.PACS.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Meltavex.PACS.Graphics.Drawing.ImageLoader;

    /// <summary>
    /// Holds no fields: each method allocates its own queues and visited sets, so state carries
    /// between calls only through the bitstreams, sparse arrays and callbacks the caller passes in.
    /// Several grows mark pixels in a shared sampled set, so a pixel read in one call is not read
    /// again by a later call given the same set.
    /// </summary>
    public static class Grow
    {
        // return list of pixels with intesities below imin (below threshold, ie inside object)
        public static List<Vector3s> ScanForSeeds(ImageSampler sampler, float imin, short step, Region3i bounds, IProgressTracker progressTracker)
        {
            List<Vector3s> output = new List<Vector3s>();
            // Work is counted as one unit per grid point, rounding each axis up: a 100 by 100 by
            // 50 box with step 10 gives 10 * 10 * 5 = 500 units, and each scanned point then
            // reports one unit done.
            progressTracker.AddWork((int)(Math.Ceiling((double)bounds.Width / step) * Math.Ceiling((double)bounds.Height / step) * Math.Ceiling((double)bounds.Depth / step)));
            foreach (Vector3s pt in Vector3s.GetNeighborScan(bounds, step))
            {
                PixelValue pixel;
                // A pixel the sampler cannot read is skipped, and the comparison is strict, so a
                // pixel exactly at imin is not a seed.
                if (sampler.GetPixelIntensity(pt, out pixel) && pixel.R < imin)
                {
                    output.Add(pt);
                }
                progressTracker.AddDone(1);
            }
            return output;
        }


        // a pixel is on a sparce gridline when at least two of its coordinates are multiples of step
        private static bool OnSparceGridline(Vector3s v, short step)
        {
            // Example with step 4: (8, 12, 5) scores 2 and is on a gridline, while (8, 5, 7)
            // scores 1 and is not. The C# remainder keeps the sign of the left operand, but zero
            // stays zero, so negative multiples such as -8 also count.
            int score = 0;
            if (v.X % step == 0) score++;
            if (v.Y % step == 0) score++;
            if (v.Z % step == 0) score++;
            return score > 1;
        }

        // Once a node is found to be somewhere in the lumen, and must now find another pixel that
        // is on the sparce grid.  Use a simple breadth first search for that.
        private static Vector3s FindSparceStart(ImageSampler sampler, Vector3s start, float imin, float imax, short step, Region3i bounds)
        {
            // Each pixel is marked once when first queued, so the breadth-first walk never
            // revisits and returns the on-grid pixel that is the fewest 26-neighbour moves from
            // start.
            var checkedItems = new BitStreamSystem();
            Queue<Vector3s> queue = new Queue<Vector3s>();
            checkedItems[start] = true;
            queue.Enqueue(start);

            while (queue.Count > 0)
            {
                var v = queue.Dequeue();

                if (OnSparceGridline(v, step))
                {
                    return v;
                }

                // search all neighbors
                foreach (var n in v.GetNeighbors26(1))
                {
                    PixelValue value;
                    // Out-of-bounds, already seen or unreadable neighbours are passed over; only a
                    // readable in-bounds neighbour is marked and classified.
                    if (bounds.Contains(n) && !checkedItems[n] && sampler.GetPixelIntensity(n, out value))
                    {
                        checkedItems[n] = true;
                        // Inside means strictly between imin and imax; only such neighbours extend
                        // the search.
                        if (value.R > imin && value.R < imax)
                        {
                            queue.Enqueue(n);
                        }
                        else
                        {
                            // Any readable neighbour outside the band ends the search at v, which
                            // was reached only through in-band pixels (or is start itself), so the
                            // grow begins against the wall instead of crossing it.
                            return v; // reached the edge, return the current pixel
                        }
                    }
                }
            }
            // Reached only when every reachable in-band pixel has been tried without meeting the
            // grid or a wall.
            return start;
        }

        /// <summary>
        /// Breadth-first search through every in-bounds pixel, ignoring intensity, that returns the
        /// nearest pixel in 26-neighbour moves where shouldStop is true or whose remainder by step
        /// is zero; start itself is tested first, and it is also what comes back when the region is
        /// exhausted.
        /// </summary>
        public static Vector3s FindClosest(Vector3s start, short step, Region3i bounds, Func<Vector3s, bool> shouldStop)
        {
            Queue<Vector3s> queue = new Queue<Vector3s>();
            BitStreamSystem visited = new BitStreamSystem();
            visited[start] = true;
            queue.Enqueue(start);
            
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();

                if (shouldStop(v))
                {
                    return v;
                }
                // The remainder of v by step must be zero as a whole, a stricter test than
                // OnSparceGridline, which needs only two coordinates on multiples of step.
                if ((v % step).IsZero())
                {
                    return v;
                }
                foreach (var n in v.GetNeighbors26(1))
                {
                    // Neighbours are marked visited before the bounds check, so an out-of-bounds
                    // pixel is tested once and then ignored for the rest of the search.
                    if(!visited[n])
                    {
                        visited[n] = true;
                        if(bounds.Contains(n))
                        {
                            queue.Enqueue(n);
                        }
                    }
                }
            }
            return start;
        }

        /// <summary>
        /// Overload that walks only through pixels whose intensity lies outside the band (at or
        /// below imin, or at or above imax) and returns the first one, or start, whose remainder by
        /// step is zero; start itself is not tested against the band.
        /// </summary>
        public static Vector3s FindClosest(Vector3s start, short step, ImageSampler sampler, Region3i bounds, float imin, float imax, IProgressTracker tracker)
        {
            Queue<Vector3s> queue = new Queue<Vector3s>();
            BitStreamSystem visited = new BitStreamSystem();
            visited[start] = true;
            queue.Enqueue(start);
            // Up-front work estimate of step cubed over 8 in integer arithmetic: step 8 gives 64
            // and step 3 gives 27 / 8 = 3; each dequeue then adds one more unit.
            tracker.AddWork(step * step * step / 8);
            while (queue.Count > 0)
            {
                tracker.AddWork(1);
                var v = queue.Dequeue();

                if ((v % step).IsZero())
                {
                    return v;
                }
                foreach (var n in v.GetNeighbors26(1))
                {
                    if (!visited[n])
                    {
                        visited[n] = true;
                        PixelValue pixel;
                        if (bounds.Contains(n) && sampler.GetPixelIntensity(n, out pixel))
                        {
                            // Unreadable pixels and pixels strictly inside the band are marked
                            // visited but never queued, so the search cannot pass through them.
                            if (pixel.R <= imin || pixel.R >= imax)
                            {
                                queue.Enqueue(n);
                            }
                        }
                    }
                }
            }
            // Progress is set to complete only on this exhausted path; the early return at a grid
            // pixel leaves it as it was.
            tracker.SetProgress(1);
            return start;
        }

        /// <summary>
        /// Maps a world position into pixel coordinates and searches outward breadth-first, with no
        /// intensity test, for the nearest pixel set in visited; found gets that pixel and true is
        /// returned, or found is default and false comes back when nothing turns up within
        /// maxvolume dequeues.
        /// </summary>
        public static bool FindClosestVisited(ImageSampler sampler, Vector3 worldpt, IBitStream visited, int maxvolume, out Vector3s found)
        {
            Matrix fromworld = sampler.FromWorldTransform;
            PixelRegion region = sampler.PixelRegion;
            // FromWorldTransform takes the world point into the sampler's pixel space and rounding
            // picks the nearest pixel, which may lie outside the pixel region.
            Vector3s start = Vector3s.Round(Vector3.TransformCoordinate(worldpt, fromworld));
            Queue<Vector3s> queue = new Queue<Vector3s>();
            BitStreamSystem visitedPoints = new BitStreamSystem();
            visitedPoints[start] = true;
            queue.Enqueue(start);

            int count = maxvolume;
            // The post-decrement caps the search at maxvolume dequeues; a maxvolume of 0 or less
            // means no pixel is examined and the method returns false.
            while (queue.Count > 0 && count-- > 0)
            {
                var v = queue.Dequeue();

                // Lookups into visited happen only inside the sampler's pixel region, but pixels
                // outside it are still expanded, so a start outside the volume can walk back in.
                if (((Region3i)region).Contains(v))
                {
                    if (((IIndexer<Vector3s, bool>)visited)[v])
                    {
                        found = v;
                        return true;
                    }
                }

                // There is no bounds check here: the search spreads in all directions and only the
                // maxvolume count stops it.
                foreach (var n in v.GetNeighbors26(1))
                {
                    if (!visitedPoints[n])
                    {
                        visitedPoints[n] = true;
                        queue.Enqueue(n);
                    }
                }
            }
            found = default(Vector3s);
            return false;
        }

        #region Spherical grow and shortest path

        //find the most local max in the distance field
        public static Vector3s GetClosestLocalMaxima(SparceArray<DistanceInfo> distMap, Vector3s start)
        {
            // Hill-climbs on DistanceSq: each pass compares the 26 neighbours of the current pixel
            // and moves to the largest value strictly above the current one, keeping the first one
            // met on a tie. Example: at 4 with neighbours holding 9 and 16, the pass moves to the
            // 16; the loop ends when no neighbour beats the current value, which must happen
            // because the value only rises.
            var dist = distMap[start].DistanceSq;
            bool changed;
            do
            {
                changed = false;
                foreach (var n in start.GetNeighbors26(1))
                {
                    var nd = distMap[n];
                    if (nd.DistanceSq > dist)
                    {
                        dist = nd.DistanceSq;
                        start = n;
                        changed = true;
                    }
                }
            } while (changed);
            return start;
        }

        // grow a sphere around start, collecting a histogram, and ask shouldStop each time the radius grows
        public static void GrowSphericalUntil(ImageSampler sampler, Vector3s start, Func<Histogram, bool> shouldStop, Action<Vector3s> pixelVisited = null)
        {
            // ZLen scales both the squared distances used as priorities and the volume used to
            // compute the radius.
            var ratio = sampler.ZLen;
            var visited = new BitStreamSystem();
            // Priorities are squared distances from start, which is what makes the grow spherical.
            var queue = new PriorityQueueHeap<float, Vector3s>();
            var histogram = new Histogram(sampler.PixelRegion.PixelType, sampler.PixelRegion.PresentationID);
            queue.Enqueue(start, 0);
            visited[start] = true;
            PixelValue p;
            // The start pixel goes into the histogram and the volume count before any neighbour is
            // read.
            sampler.GetPixelIntensity(start, out p);
            histogram.AddPixelValue(p);
            int nextRadius = 1;
            int volume = 1;
            bool stop = false;
            while (!stop && queue.Count > 0)
            {
                var v = queue.Dequeue();
                if (pixelVisited != null)
                {
                    pixelVisited(v);
                }
                foreach (var n in v.GetNeighbors26(1))
                {
                    if (!visited[n])
                    {
                        visited[n] = true;
                        // There is no intensity limit: every readable neighbour is queued and
                        // added to the histogram when first seen, so histogram and volume include
                        // queued pixels, not only dequeued ones. Growth ends when shouldStop
                        // returns true or no readable pixel is left.
                        if (sampler.GetPixelIntensity(n, out p))
                        {
                            queue.Enqueue(n, Vector3s.DistanceSq(n, start, ratio));
                            histogram.AddPixelValue(p);
                            volume++;
                        }
                    }
                }
                // shouldStop runs only when the whole-number radius reaches nextRadius, so at most
                // once per radius value: if the radius from volume * ratio jumps to 2 while
                // nextRadius is 1, the histogram is checked once and nextRadius becomes 3.
                int radius = (int)Util.RadiusFromVolume(volume * ratio);
                if (radius >= nextRadius)
                {
                    nextRadius = radius + 1;
                    stop = shouldStop(histogram);
                }
            }
        }

        #endregion

        /// <summary>
        /// Per-row state for FillSparceRegion, indexed by a row's Y and Z.
        /// </summary>
        private enum RowState
        {
            /// <summary>
            /// Row not yet classified; only rows still None can be taken by the flood fill.
            /// </summary>
            None = 0,
            /// <summary>
            /// Unprocessed row next to a processed row that holds sampled pixels but no inside
            /// ones; it is left unfilled and blocks the flood.
            /// </summary>
            Outside = 1,
            /// <summary>
            /// Row with at least one inside bit, already filled between its walls by ProcessRow.
            /// </summary>
            Processed = 2,
            /// <summary>
            /// Row with no sampled pixel, reached from processed rows; it is filled across its full
            /// width.
            /// </summary>
            Inside = 3,
        }

        #region Traversal Methods

        
        
        // very similar to GrowSparceHugSurface, but follows intensities below imin (or above imax when reversed)
        // and can traverse tagged areas along the gravity direction
        public static unsafe void GrowSparceHugSurfaceColon(ImageSampler sampler, Vector3s start, float imin, float imax, short step, bool traverseTagging, int stoolgap, int stoolminsize, Vector3s modelGravity, Region3i bounds, BitStreamSystem sampled, BitStreamSystem inside, IProgressTracker progressTracker, Func<Vector3s, bool> processPixel = null, Action<Vector3s, float> foundInterior = null, Action<Vector3s> foundExterior = null, Action<Vector3s, uint> foundInsideEdge = null, Func<Vector3s, bool> ranOutOfBounds = null, Action<Vector3s> foundTagBorder = null)
        {
            // tagged collects dense-mode pixels whose probe stoolgap pixels along the gravity sign
            // reads past the opposite threshold; they are grouped and jumped across once the main
            // queue empties.
            var tagged = new BitStreamSystem();
            var masks = SetupMasks();
            var visited = new BitStreamSystem();
            // Each queued Vector3sStep carries a signed step: magnitude 1 means one-pixel wall
            // hugging, magnitude step means walking grid lines, and the sign picks forward mode
            // (inside is below imin, gravity as given) or reversed mode (inside is above imax,
            // gravity negated).
            var queue = new Queue<Vector3sStep>();
            PixelValue p;
            // One 26-entry buffer on the stack is refilled for every dense-mode pixel, so no
            // neighbour list is allocated per pixel.
            Vector3s* points = stackalloc Vector3s[26];
            // rog counts how often ranOutOfBounds returned true; the tag pass below runs only
            // while it stays under 10.
            int rog = 0;
            visited[start] = true;
            queue.Enqueue(new Vector3sStep(start, step));
            while (queue.Count > 0)
            {
                var step3 = queue.Dequeue();
                var v = step3.V;
                // stepiness is the mode (1 for dense, otherwise the grid spacing) and forward the
                // direction sign inherited from the item that queued this one.
                short stepiness = Math.Abs(step3.Step);
                bool forward = step3.Step > 0;
                // sgn is gravity in forward mode and its negative in reversed mode; it decides
                // where tags are probed and which way tagged groups are crossed.
                var sgn = forward ? modelGravity : -modelGravity;

                // When processPixel returns false the pixel is dropped: it is not expanded, and
                // the tag pass below is skipped for this dequeue as well.
                if (processPixel == null || processPixel(v))
                {
                    // Dense mode: classify all 26 neighbours into outermask, then follow inside
                    // neighbours that touch the wall.
                    if (stepiness == 1)
                    {
                        uint outermask = 0;
                        v.GetNeighbors26(points);
                        // Fast indexers around v read and write the shared inside and sampled
                        // bitstreams for v's neighbours, the same sets the caller hands to later
                        // steps.
                        var inHash = inside.GetFastNeighborIndexer(v);
                        var smHash = sampled.GetFastNeighborIndexer(v);
                        for (int i = 0; i < 26; i++)
                        {

                            var pt = points[i];
                            if (bounds.Contains(pt))
                            {
                                bool isinside = false;
                                // A pixel is read from the image at most once across everything
                                // that shares sampled; later visits reuse the inside bit recorded
                                // here.
                                if (!smHash[pt])
                                {
                                    smHash[pt] = true;
                                    // Forward mode counts a pixel inside when below imin, reversed
                                    // mode when above imax; unreadable pixels count as exterior.
                                    if (sampler.GetPixelIntensity(pt, out p) && ((forward && p.R < imin) || (!forward && p.R > imax)))
                                    {
                                        inHash[pt] = true;
                                        isinside = true;
                                    }
                                    else
                                    {
                                        if (foundExterior != null)
                                        {
                                            foundExterior(pt);
                                        }
                                    }
                                }
                                else
                                {
                                    isinside = inHash[pt];
                                }

                                if (!isinside)
                                {
                                    // Bit i is set for each in-bounds neighbour that is not
                                    // inside; out-of-bounds neighbours leave their bit clear.
                                    outermask |= (uint)1 << i;
                                }
                            }
                        }
                        if (foundInsideEdge != null)
                        {
                            foundInsideEdge(v, outermask);
                        }

                        // the more filled out directions (less holes) in the outside mask, the more likely that one of them is a decent one to take
                        for (int i = 0; i < 26; i++)
                        {
                            // Only inside neighbours (clear bits) are candidates. masks[i] holds
                            // the directions adjacent to direction i, so a candidate touching an
                            // outside neighbour stays in dense mode with the same signed step;
                            // otherwise it is followed only when on a sparse gridline, such as (8,
                            // 4, 3) with step 4, switching to grid walking with the sign kept.
                            // Other interior pixels are left for grid walks to reach.
                            if (((int)outermask & (1 << i)) == 0)
                            {
                                var pt = points[i];
                                if (bounds.Contains(pt))
                                {
                                    if (!visited[pt])
                                    {
                                        if ((masks[i] & outermask) != 0)
                                        {
                                            visited[pt] = true;
                                            queue.Enqueue(new Vector3sStep(pt, step3.Step, step3));
                                        }
                                        else if (OnSparceGridline(pt, step))
                                        {
                                            visited[pt] = true;
                                            queue.Enqueue(new Vector3sStep(pt, (forward ? step : -step), step3));
                                        }
                                    }
                                }
                            }
                        }

                        // Tag test: with traversal on, the pixel stoolgap steps along sgn must be
                        // in bounds and v + sgn must not be inside. Example: stoolgap 3, gravity
                        // (0, 0, 1), forward mode and v = (10, 10, 20) probe (10, 10, 23).
                        if (traverseTagging && bounds.Contains(v + (stoolgap * sgn)) && !inHash[v + sgn])
                        {
                            // v is tagged when the probed pixel lies past the opposite threshold:
                            // above imax in forward mode, below imin in reversed mode.
                            if (sampler.GetPixelIntensity(v + (stoolgap * sgn), out p) && ((forward && p.R > imax) || (!forward && p.R < imin)))
                            {
                                tagged[v] = true;
                            }
                        }
                    }
                    else //step greater than 1
                    {
                        // Sparse mode: try each of the six axis directions from the current grid
                        // pixel.
                        foreach (var dif in Vector3s.NeighborSteps6)
                        {
                            // A move along an axis is allowed only when the other two coordinates
                            // are multiples of step, keeping the walk on grid lines. With step 4
                            // and v = (8, 4, 5), the X and Y moves are skipped because Z is 5,
                            // while the Z move goes ahead since X and Y are multiples.
                            if (dif.X != 0 && ((v.Y % step) != 0 || (v.Z % step) != 0)) continue;
                            if (dif.Y != 0 && ((v.X % step) != 0 || (v.Z % step) != 0)) continue;
                            if (dif.Z != 0 && ((v.X % step) != 0 || (v.Y % step) != 0)) continue;

                            var pt = v;
                            bool stop = true;
                            // Walks at most step pixels; the walk ends early at a bound, a visited
                            // pixel, a wall or a grid node.
                            for (int i = 0; i < step; i++)
                            {
                                pt = pt + dif;
                                if (!bounds.Contains(pt))
                                {
                                    // Leaving bounds drops this direction without queuing
                                    // anything; ranOutOfBounds is asked each time, and each true
                                    // answer raises rog.
                                    if (ranOutOfBounds != null && ranOutOfBounds(pt))
                                    {
                                        //this isn't supposed to be possible, but something is wrong with the python old models sometimes
                                        //lets set rog and see if it does keep a count or is just always continuing to run out of bounds
                                        rog++;
                                    }
                                    stop = false;  //blocked by stopping condition
                                    break;
                                }
                                else if (visited[pt])
                                {
                                    stop = false;  //blocked by stopping condition
                                    break;
                                }
                                else if (sampler.GetPixelIntensity(pt, out p))
                                {
                                    // The first pixel that is no longer inside in the current mode
                                    // marks the wall.
                                    if ((forward && p.R >= imin) || (!forward && p.R <= imax))
                                    {
                                        // found the edges, we stop one before outside
                                        // ALSO, this step is very important to prevent leaks
                                        Vector3s virtualEdge = pt - dif;
                                        // The wall pixel is marked sampled but not inside, so
                                        // dense mode later counts it as outside, and the pixel
                                        // before it becomes an inside, visited edge pixel queued
                                        // in dense mode with the sign kept. When the wall is one
                                        // pixel from v, virtualEdge is v itself and v is queued
                                        // again in dense mode.
                                        sampled[pt] = true;
                                        sampled[virtualEdge] = true;
                                        inside[virtualEdge] = true;
                                        visited[virtualEdge] = true;
                                        queue.Enqueue(new Vector3sStep(virtualEdge, (forward ? 1 : -1), step3));
                                        stop = false;
                                        break;
                                    }
                                    else if (foundInterior != null)
                                    {
                                        // Pixels crossed on the way are reported here but not
                                        // marked in sampled or inside, so they stay for
                                        // FillSparceRegion to fill.
                                        foundInterior(pt, p.R);
                                    }
                                    // Reaching a pixel that passes IsEvenMultiple ends the walk
                                    // with stop still true, so that grid pixel is queued; an
                                    // unreadable pixel neither stops nor classifies the walk.
                                    if (pt.IsEvenMultiple(step))
                                    {
                                        // stopped by being on a gridline instead of a stop condition
                                        break;
                                    }
                                }
                            }
                            // stop stays true when the walk ended on a grid node or after step
                            // pixels; that end pixel is marked visited and queued with the same
                            // signed step.
                            if (stop)
                            {
                                visited[pt] = true;
                                queue.Enqueue(new Vector3sStep(pt, step3.Step, step3));
                            }
                        }
                    }

                    // If we ran out of bounds more than 10 times for this queue, we are
                    // most likely in an infinite loop and need to break out.
                    // This is hard/basically impossible to check inside the loop.
                    if (rog < 10 && queue.Count == 0)
                    {
                        // Grow the tagged areas by finding neighboring and running back out
                        // go until no more are found so that we catch areas like the entire bottom of the
                        // rectum that were thrown off by the gravity drawing normals to the sides
                        int tcount = tagged.Count();

                        // Runs once the main queue has drained while fewer than ten out-of-bounds
                        // hits have been counted. Each pass takes the first remaining tagged pixel
                        // and collects its 26-connected group, clearing bits as it goes, so tcount
                        // reaches zero once every tagged pixel belongs to a group.
                        while (tcount > 0)
                        {
                            List<Vector3s> taggroup = new List<Vector3s>();
                            Queue<Vector3s> tagqueue = new Queue<Vector3s>();

                            // tcount > 0 means at least one tagged bit is still set, so First has
                            // a pixel to return.
                            var first = tagged.GetBits().First();
                            taggroup.Add(first);
                            tagged[first] = false;
                            tcount--;

                            tagqueue.Enqueue(first);

                            while (tagqueue.Count > 0)
                            {
                                foreach (var n in tagqueue.Dequeue().GetNeighbors26(1))
                                {
                                    if (bounds.Contains(n) && tagged[n])
                                    {
                                        taggroup.Add(n);
                                        tagged[n] = false;
                                        tcount--;
                                        tagqueue.Enqueue(n);
                                    }
                                }
                            }

                            // Only groups larger than stoolminsize are crossed; smaller ones are
                            // dropped, and their bits are already cleared.
                            if (taggroup.Count > stoolminsize)
                            {
                                // The mode for the far side comes from the group's first pixel: if
                                // it reads below imin the new seeds run reversed (-1), otherwise
                                // forward (1).
                                bool untag = sampler.GetPixelIntensity(taggroup[0], out p) && p.R < imin;
                                foreach (var t in taggroup)
                                {
                                    var steps = new Vector3sStep(t, 1);
                                    // Each tagged pixel seeds the pixels 1 to stoolgap along sgn,
                                    // which are marked sampled, inside and visited and queued in
                                    // dense mode, so the main loop resumes beyond the tagged band;
                                    // sgn is that of the last dequeued item. Example: stoolgap 3
                                    // seeds t + sgn, t + 2 * sgn and t + 3 * sgn.
                                    for (int i = 1; i <= stoolgap; i++)
                                    {
                                        var temp = t + (i * sgn);
                                        sampled[temp] = true;
                                        inside[temp] = true;
                                        visited[temp] = true;
                                        queue.Enqueue(new Vector3sStep(temp, (untag ? -1 : 1), steps));
                                        if (foundTagBorder != null)
                                        {
                                            foundTagBorder(temp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        // very similar to GrowSpherical, but will align itself to the horizontal when close and will "peek" in one stepsize
        // to align itself to the next horizontal volume on a different plane
        public static unsafe void GrowSparceHugSurface(ImageSampler sampler, Vector3s start, float imin, float imax, short step, Region3i bounds, BitStreamSystem sampled, BitStreamSystem inside, IProgressTracker progressTracker, Action<Vector3s, float> foundInterior = null, Action<Vector3s> foundExterior = null, Action<Vector3s, uint> foundInsideEdge = null)
        {
            // Single-mode form of the colon grow: inside means strictly between imin and imax, a
            // queued step of exactly 1 means dense mode, and any other step means grid walking.
            var visited = new BitStreamSystem();
            var masks = SetupMasks();
            var queue = new Queue<Vector3sStep>();
            PixelValue p;
            Vector3s* points = stackalloc Vector3s[26];
            // The start is first moved by FindSparceStart to a grid pixel or to a pixel beside a
            // wall, then queued in grid mode if it lies on a gridline and in dense mode otherwise.
            start = FindSparceStart(sampler, start, imin, imax, step, bounds);
            queue.Enqueue(new Vector3sStep(start, (OnSparceGridline(start, step) ? step : 1)));
            while (queue.Count > 0)
            {
                var step3 = queue.Dequeue();
                var v = step3.V;
                if (step3.Step == 1)
                {
                    uint outermask = 0;
                    v.GetNeighbors26(points);
                    var inHash = inside.GetFastNeighborIndexer(v);
                    var smHash = sampled.GetFastNeighborIndexer(v);
                    for (int i = 0; i < 26; i++)
                    {
                        var pt = points[i];
                        if (bounds.Contains(pt))
                        {
                            bool isinside = false;
                            if (!smHash[pt])
                            {
                                smHash[pt] = true;
                                // Same once-per-pixel read as in the colon grow; unreadable pixels
                                // and pixels at or beyond either threshold count as exterior.
                                if (sampler.GetPixelIntensity(pt, out p) && (p.R > imin && p.R < imax))
                                {
                                    inHash[pt] = true;
                                    isinside = true;
                                }
                                else
                                {
                                    if (foundExterior != null)
                                    {
                                        foundExterior(pt);
                                    }
                                }
                            }
                            else
                            {
                                isinside = inHash[pt];
                            }

                            if (!isinside)
                            {
                                // Bit i marks an in-bounds neighbour that is not inside; these
                                // masks are what foundInsideEdge receives and what MaskToNormal
                                // can turn into a direction.
                                outermask |= (uint)1 << i;
                            }
                        }
                    }
                    if (foundInsideEdge != null)
                    {
                        foundInsideEdge(v, outermask);
                    }

                    // the fewer filled out directions (more holes) in the outside mask, the more likely that one of them is a decent one to take
                    for (int i = 0; i < 26; i++)
                    {
                        if (((int)outermask & (1 << i)) == 0)
                        {
                            var pt = points[i];
                            if (bounds.Contains(pt))
                            {
                                if (!visited[pt])
                                {
                                    // Inside neighbours touching an outside direction keep hugging
                                    // the wall; others are followed only on a sparse gridline, now
                                    // in grid mode.
                                    if ((masks[i] & outermask) != 0)
                                    {
                                        visited[pt] = true;
                                        queue.Enqueue(new Vector3sStep(pt, step3.Step, step3));
                                    }
                                    else if (OnSparceGridline(pt, step))
                                    {
                                        visited[pt] = true;
                                        queue.Enqueue(new Vector3sStep(pt, step, step3));
                                    }
                                }
                            }
                        }
                    }

                }
                else //step greater than 1
                {
                    foreach (var dif in Vector3s.NeighborSteps6)
                    {
                        // Same grid-line rule as in the colon grow: move along an axis only when
                        // the other two coordinates are multiples of step.
                        if (dif.X != 0 && ((v.Y % step) != 0 || (v.Z % step) != 0)) continue;
                        if (dif.Y != 0 && ((v.X % step) != 0 || (v.Z % step) != 0)) continue;
                        if (dif.Z != 0 && ((v.X % step) != 0 || (v.Y % step) != 0)) continue;

                        var pt = v;
                        bool stop = true;
                        for (int i = 0; i < step; i++)
                        {
                            pt = pt + dif;
                            if (!bounds.Contains(pt))
                            {
                                stop = false;  //blocked by stopping condition
                                break;
                            }
                            else if (visited[pt])
                            {
                                stop = false;  //blocked by stopping condition
                                break;
                            }
                            else if (sampler.GetPixelIntensity(pt, out p))
                            {
                                // A pixel at or beyond either threshold is the wall; the wall
                                // pixel is marked sampled but not inside, and the pixel before it
                                // becomes an inside edge pixel.
                                if (p.R <= imin || p.R >= imax)
                                {
                                    // found the edges, we stop one before outside
                                    // ALSO, this step is very important to prevent leaks
                                    Vector3s virtualEdge = pt - dif;
                                    sampled[pt] = true;
                                    sampled[virtualEdge] = true;
                                    inside[virtualEdge] = true;
                                    visited[virtualEdge] = true;
                                    // The edge pixel always restarts with step 1, since this grow
                                    // has no reversed mode.
                                    queue.Enqueue(new Vector3sStep(virtualEdge, 1, step3));
                                    stop = false;
                                    break;
                                }
                                else if (foundInterior != null)
                                {
                                    foundInterior(pt, p.R);
                                }
                                if (pt.IsEvenMultiple(step))
                                {
                                    // stopped by being on a gridline instead of a stop condition
                                    break;
                                }
                            }
                        }
                        // The walk ended on a grid node or after step pixels, so the end pixel
                        // continues the grid walk.
                        if (stop)
                        {
                            visited[pt] = true;
                            queue.Enqueue(new Vector3sStep(pt, step3.Step, step3));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Best-first grow through pixels strictly inside the band, prioritised by squared distance
        /// to center rather than to start, that also reports for each dequeued pixel whether it
        /// lies on the edge. It stops after maxpixels dequeues and returns what the queue still
        /// holds, the frontier not yet expanded.
        /// </summary>
        public static IEnumerable<Vector3s> GrowSphericalHugSurface(ImageSampler sampler, Vector3s start, Vector3s center, float imin, float imax, int maxpixels, IBitStream sampled, IBitStream inside, IProgressTracker progressTracker, Action<Vector3s> foundInterior = null, Action<Vector3s> foundExterior = null, Action<Vector3s, uint> foundInsideEdge = null)
        {
            PriorityQueueHeap<float, Vector3s> queue = new PriorityQueueHeap<float, Vector3s>();
            var ratio = sampler.ZLen;
            PixelValue p;
            int rog = 0;

            sampled[start] = true;
            inside[start] = true;
            queue.Enqueue(start, 0);
            // rog++ < maxpixels allows exactly maxpixels dequeues; with maxpixels 0 the loop never
            // runs and only start is left in the queue.
            while (queue.Count > 0 && rog++ < maxpixels)
            {
                if (progressTracker != null) progressTracker.SetProgress((float)rog / maxpixels);
                var v = queue.Dequeue();
                // Bit k of mask belongs to the k-th neighbour in GetNeighbors26(1) order; on walks
                // that bit along.
                uint mask = 0;
                uint on = 1;
                foreach (var n in v.GetNeighbors26(1))
                {
                    // Neighbours already sampled, possibly by an earlier call sharing the set, are
                    // not read or queued again, but their inside bit still feeds the mask.
                    if (!sampled[n])
                    {
                        sampled[n] = true;
                        if (sampler.GetPixelIntensity(n, out p) && (p.R > imin && p.R < imax))
                        {
                            inside[n] = true;
                            // Priority is the squared distance to center, with ZLen passed as the
                            // z scaling.
                            queue.Enqueue(n, Vector3s.DistanceSq(n, center, ratio));
                        }
                        else
                        {
                            if (foundExterior != null)
                            {
                                foundExterior(n);
                            }
                        }
                    }

                    if (!inside[n])
                    {
                        mask |= on;
                    }
                    on = on << 1;
                }
                // A pixel with any non-inside neighbour goes to foundInsideEdge with its mask; one
                // fully surrounded by inside pixels goes to foundInterior.
                if (mask != 0 && foundInsideEdge != null)
                {
                    foundInsideEdge(v, mask);
                }
                else if (mask == 0 && foundInterior != null)
                {
                    foundInterior(v);
                }
            }
            return queue.GetValues();
        }

        /// <summary>
        /// Same best-first grow without edge masks: every dequeued pixel is reported to
        /// foundInterior and every newly sampled out-of-band or unreadable neighbour to
        /// foundExterior, and the remaining queue is returned.
        /// </summary>
        public static unsafe IEnumerable<Vector3s> GrowSpherical(ImageSampler sampler, Vector3s start, Vector3s center, float imin, float imax, int maxpixels, BitStreamSystem sampled, IBitStream inside, IProgressTracker progressTracker, Action<Vector3s> foundInterior = null, Action<Vector3s> foundExterior = null)
        {
            PriorityQueueHeap<float, Vector3s> queue = new PriorityQueueHeap<float, Vector3s>();
            var ratio = sampler.ZLen;
            PixelValue p;
            int rog = 0;
            Vector3s* points = stackalloc Vector3s[26];
            sampled[start] = true;
            inside[start] = true;
            queue.Enqueue(start, 0);
            while (queue.Count > 0 && rog++ < maxpixels)
            {
                if (progressTracker != null) progressTracker.SetProgress((float)rog / maxpixels);
                var v = queue.Dequeue();
                if (foundInterior != null)
                {
                    foundInterior(v);
                }

                // The fast indexer around v reads and sets sampled for v's 26 neighbours; a
                // neighbour already set, here or by an earlier call, is not read again.
                var hash = sampled.GetFastNeighborIndexer(v);
                v.GetNeighbors26(points);
                for (int i = 0; i < 26; i++)
                {
                    var n = points[i];
                    if (!hash[n])
                    {
                        hash[n] = true;
                        if (sampler.GetPixelIntensity(n, out p) && (p.R > imin && p.R < imax))
                        {
                            inside[n] = true;
                            queue.Enqueue(n, Vector3s.DistanceSq(n, center, ratio));
                        }
                        else
                        {
                            if (foundExterior != null)
                            {
                                foundExterior(n);
                            }
                        }
                    }
                }
                
            }
            return queue.GetValues();
        }

        // Fill the rows between the sampled edges, then flood the rows that were never sampled next to processed rows
        public static BitStreamSystem FillSparceRegion(BitStreamSystem sampled, BitStreamSystem inside, Region3i bounds, IProgressTracker progressTracker)
        {
            // rows is sized by bounds.Max and indexed with absolute Y and Z, so a row of inside at
            // or beyond max.Y or max.Z would index past the array.
            Vector3i max = bounds.Max;
            // result uses the block layout of inside and starts empty; only filled runs and
            // flooded rows are set in it.
            var result = new BitStreamSystem(inside.Blocks);
            var rows = new RowState[max.Y, max.Z];
            // First pass: every row holding an inside bit is filled between its walls by
            // ProcessRow and marked Processed.
            foreach (BitRow row in inside.GetRows())
            {
                ProcessRow(row, sampled, inside, result, bounds, progressTracker);
                rows[row.Y, row.Z] = RowState.Processed;
            }

            var queue = new Queue<Vector3s>();
            // Second pass: for each processed row, the neighbouring rows in the Y-Z plane still
            // None are classified once: a row with sampled pixels becomes Outside, a row with none
            // becomes Inside and seeds the flood.
            for (int z = 0; z < max.Z; z++)
            {
                for (int y = 0; y < max.Y; y++)
                {
                    if (rows[y, z] == RowState.Processed)
                    {
                        for (int ny = y - 1; ny <= y + 1; ny++)
                        {
                            for (int nz = z - 1; nz <= z + 1; nz++)
                            {
                                // Passing X1 as the x coordinate makes this call test only whether
                                // ny and nz lie within bounds.
                                if (bounds.Contains(bounds.X1, ny, nz) && rows[ny, nz] == RowState.None)
                                {
                                    if (sampled.AnyInRow(ny, nz))
                                    {
                                        rows[ny, nz] = RowState.Outside;
                                    }
                                    else
                                    {
                                        rows[ny, nz] = RowState.Inside;
                                        // X is set to 0 as a placeholder; queue entries carry only
                                        // a row's Y and Z.
                                        queue.Enqueue(new Vector3s(0, ny, nz));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Flood: each Inside row is filled across the full bounds width starting at X1, and
            // its Y-Z neighbour rows still None join the flood; Processed and Outside rows stop
            // it.
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                result.SetRange(new Vector3s((short)bounds.X1, v.Y, v.Z), bounds.Width);
                progressTracker.AddDone(bounds.Width);
                foreach (var n in v.GetNeighbors26(1))
                {
                    // n.X == v.X keeps only the eight neighbours in the same Y-Z plane, which are
                    // the adjacent rows.
                    if (n.X == v.X && bounds.Contains(bounds.X1, n.Y, n.Z) && rows[n.Y, n.Z] == RowState.None)
                    {
                        rows[n.Y, n.Z] = RowState.Inside;
                        queue.Enqueue(n);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the runs of one row that has inside bits, writing them into result and reporting
        /// each run length as progress.
        /// </summary>
        private static void ProcessRow(BitRow row, BitStreamSystem sampled, BitStreamSystem inside, BitStreamSystem result, Region3i bounds, IProgressTracker progressTracker)
        {
            // A start is an x at or left of X1, or one whose left neighbour is a sampled wall; an
            // end is an x at or right of X2 - 1, or one whose right neighbour is a sampled wall.
            // Example: inside Xs 5 and 12, with 4 and 13 sampled but not inside and 6 unsampled: x
            // = 5 sets the start, x = 12 sets the end, and 5 to 12, length 8, is filled.
            int? rowStart = null;
            int? rowEnd = null;
            for (int i = 0; i < row.Xs.Count; i++)
            {
                short x = row.Xs[i];
                var left = new Vector3s(x - 1, row.Y, row.Z);
                var right = new Vector3s(x + 1, row.Y, row.Z);
                if (x <= bounds.X1 || (sampled[left] && !inside[left]))
                {
                    rowStart = x;
                }
                if (x >= bounds.X2 - 1 || (sampled[right] && !inside[right]))
                {
                    rowEnd = x;
                }
                // If the row's first inside pixel has an unsampled pixel to its left, the run is
                // taken to begin at the left bound.
                if (i == 0 && x > bounds.X1 && !sampled[left])
                {
                    rowStart = bounds.X1;
                }
                // Likewise an unsampled pixel right of the last inside pixel extends the run to X2
                // - 1, the last column inside bounds.
                if (i == row.Xs.Count - 1 && x < bounds.X2 - 1 && !sampled[right])
                {
                    rowEnd = bounds.X2 - 1;
                }
                // A run is written, both ends inclusive, as soon as both ends are known, and both
                // are then reset for the next run.
                if (rowStart.HasValue && rowEnd.HasValue)
                {
                    int length = rowEnd.Value - rowStart.Value + 1;
                    result.SetRange(new Vector3s(rowStart.Value, row.Y, row.Z), length);
                    progressTracker.AddDone(length);
                    rowStart = null;
                    rowEnd = null;
                }
            }
        }

        // Calculate distance-field map by propagating distances outward from the edge pixels
        // through the pixels inside the cavity, breadth first.
        public static unsafe SparceArray<DistanceInfo> CalculateDistanceFromEdge(float zLen, IEnumerable<Vector3s> edges, BitStreamSystem inside, IProgressTracker progressTracker, out Vector3s furthest)
        {
            // distMap uses the block layout of inside; an entry stays empty until a distance is
            // first written to it.
            var distMap = new SparceArray<DistanceInfo>(inside.Blocks);
            furthest = Vector3s.Zero;
            ushort maxdist = 0;
            int totallength = inside.Count();
            int rog = 0;
            // Each queue entry pairs a pixel with the edge pixel whose distance it carries; every
            // edge starts paired with itself.
            var queue = new Queue<Tuple<Vector3s, Vector3s>>(edges.Select(v => Tuple.Create(v, v)));
            Vector3s* points = stackalloc Vector3s[26];

            while (queue.Count > 0)
            {
                if (progressTracker != null) progressTracker.SetProgress((float)rog++ / totallength);
                var node = queue.Dequeue();
                Vector3s v = node.Item1;
                Vector3s closest = node.Item2;
                var orig = distMap[v];
                var hashIn = inside.GetFastNeighborIndexer(v);
                var hashDist = distMap.GetFastNeighborIndexer(v);
                v.GetNeighbors26(points);
                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];
                    // Only inside pixels receive distances, so propagation never leaves the
                    // cavity.
                    if (hashIn[pt])
                    {
                        var existing = hashDist[pt];
                        // Squared distance to the carried edge pixel, with zLen passed as the z
                        // scaling, rounded to the nearest whole number by adding 0.5 and
                        // truncating to ushort: 25.3 becomes 25 and 25.6 becomes 26.
                        var newdist = (ushort)(0.5f + Vector3s.DistanceSq(pt, closest, zLen));

                        // furthest follows the largest distance computed so far, including one
                        // that is not stored because a smaller value is already there.
                        if (newdist > maxdist)
                        {
                            maxdist = newdist;
                            furthest = pt;
                        }

                        // A pixel is queued only on its first arrival and propagates the edge that
                        // reached it first; a later, smaller distance overwrites the stored value
                        // but is not propagated further.
                        if (existing.IsEmpty)
                        {
                            queue.Enqueue(Tuple.Create(pt, closest));
                            hashDist[pt] = new DistanceInfo
                            {
                                DistanceSq = newdist,
                            };
                        }
                        else if (newdist < existing.DistanceSq)
                        {
                            hashDist[pt] = new DistanceInfo
                            {
                                DistanceSq = newdist,
                            };
                        }
                    }
                }
            }
            return distMap;
        }

        // Sparce distance field: away from the edges only pixels on multiples of step are visited
        public static unsafe SparceArray<DistanceInfo> CalculateDistanceFromEdgeStepped(float zLen, short step, IEnumerable<Vector3s> edges, BitStreamSystem inside, IProgressTracker progressTracker, Action<Vector3s> foundLocalMaxima = null, Action<Vector3s> processedPixel = null)
        {
            // Every edge pixel starts with distance 0 and itself as Closest; Closest is then
            // carried outward, so each stored distance is measured to one specific edge pixel.
            var distMap = new SparceArray<DistanceInfo>(inside.Blocks);
            var queue = new Queue<Vector3s>(edges);
            foreach (var v in edges)
            {
                distMap[v] = new DistanceInfo()
                {
                    Closest = v,
                    DistanceSq = 0,
                };
            }

            Vector3s* points = stackalloc Vector3s[26];
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                if (processedPixel != null)
                {
                    processedPixel(v);
                }
                var orig = distMap[v];
                var distSq = orig.DistanceSq;
                var closest = orig.Closest;
                // step2 holds when LargestDim of the offset to Closest is below step; such pixels,
                // and pixels off the grid, expand to adjacent pixels, while a grid pixel farther
                // out expands to neighbours step apart. Example with step 4: v = (8, 8, 8) with
                // Closest (8, 8, 2) is 6 away and expands to pixels such as (12, 8, 8); with
                // Closest (8, 8, 6) it is 2 away and expands one pixel at a time.
                var step2 = (v - closest).LargestDim < step;
                var newstep = step2 || !v.IsEvenMultiple(step) ? 1 : step;
                // check survives only if all 26 neighbours are inside and accepted, already hold a
                // distance, are not improved by v, and are not farther from an edge than v; v is
                // then reported as a local maximum of the field.
                var check = true;
                var hashIn = inside.GetFastNeighborIndexer(v, newstep);
                var hashDist = distMap.GetFastNeighborIndexer(v, newstep);

                v.GetNeighbors26(points, newstep);
                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];

                    if (hashIn[pt])
                    {
                        // Away from the edges only grid-node neighbours are accepted, so the
                        // sparse part of the field stays on pixels that are multiples of step.
                        if (step2 || pt.IsEvenMultiple(step))
                        {
                            var existing = hashDist[pt];
                            var newdist = (ushort)(0.5f + Vector3s.DistanceSq(pt, closest, zLen));
                            if (existing.IsEmpty)
                            {
                                // A newly reached pixel is queued once; later improvements update
                                // its distance and Closest but do not queue it again.
                                queue.Enqueue(pt);
                                hashDist[pt] = new DistanceInfo()
                                {
                                    DistanceSq = newdist,
                                    Closest = closest,
                                };
                                check = false;
                            }
                            else if (newdist < existing.DistanceSq)
                            {
                                hashDist[pt] = new DistanceInfo()
                                {
                                    DistanceSq = newdist,
                                    Closest = closest,
                                };
                                check = false;
                            }
                            else if (existing.DistanceSq > distSq)
                            {
                                // A stored neighbour farther from an edge than v means v is not a
                                // maximum.
                                check = false;
                            }
                            continue;
                        }
                    }
                    check = false;
                }

                if (check)
                {
                    if (foundLocalMaxima != null)
                    {
                        foundLocalMaxima(v);
                    }
                }
            }

            return distMap;
        }

        public static unsafe IBitStream FindReachablilityMap(IEnumerable<Vector3s> start, BitStreamSystem inside, IProgressTracker progressTracker, Func<Vector3s, bool> shouldContinue)
        {
            // Multi-source breadth-first fill over inside: each start point is marked reachable
            // even if not inside, and a pixel is expanded only when shouldContinue accepts it,
            // though a rejected pixel stays marked reachable.
            BitStreamSystem reachable = new BitStreamSystem();
            Queue<Vector3s> queue = new Queue<Vector3s>();

            int rog = 0;
            int totallength = 0;
            Vector3s* points = stackalloc Vector3s[26];

            foreach (var point in start)
            {
                queue.Enqueue(point);
                reachable[point] = true;
                totallength++;
            }

            while (queue.Count > 0)
            {
                // Progress is the number of dequeues divided by the number of start points, not by
                // the size of inside.
                if (progressTracker != null) progressTracker.SetProgress((float)rog++ / totallength);
                var v = queue.Dequeue();
                if (shouldContinue(v))
                {
                    var hashIn = inside.GetFastNeighborIndexer(v);
                    var hashReach = reachable.GetFastNeighborIndexer(v);
                    v.GetNeighbors26(points);
                    for (int i = 0; i < 26; i++)
                    {
                        var pt = points[i];
                        if (hashIn[pt])
                        {
                            if (!hashReach[pt])
                            {
                                hashReach[pt] = true;
                                queue.Enqueue(pt);
                            }
                        }
                    }
                }
            }
            return reachable;
        }

        /// <summary>
        /// Returns the points in the same 26-connected group as start, keeping their order in the
        /// input sequence.
        /// </summary>
        public static IEnumerable<Vector3s> FindReachablePoints(Vector3s start, IEnumerable<Vector3s> points, IProgressTracker progressTracker)
        {
            // The points are loaded into a bitstream so reachability can be computed on the set;
            // the final filter is lazy, enumerates points again when read, and keeps any
            // duplicates.
            var set = new BitStreamSystem();
            foreach (var p in points)
            {
                set[p] = true;
            }
            var unreachable = FindUnReachablePoints(start, set, progressTracker);
            return points.Where(p => !unreachable[p]);
        }

        /// <summary>
        /// Returns the members of points that cannot be reached from start by 26-neighbour moves
        /// through the set itself.
        /// </summary>
        public static IBitStream FindUnReachablePoints(Vector3s start, IBitStream points, IProgressTracker progressTracker)
        {
            // remainder doubles as the unreached set: bits are cleared as pixels are reached, so
            // whatever is left at the end could not be reached; start is cleared even when it is
            // not in points.
            IBitStream remainder = points.Copy();
            Queue<Vector3s> queue = new Queue<Vector3s>();
            remainder[start] = false;
            queue.Enqueue(start);
            int total = remainder.Count();
            int done = 0;
            // total is counted after start is cleared; when no other point is set the loop never
            // runs and the remainder returned holds no bits.
            while (total > 0 && queue.Count > 0)
            {
                if (progressTracker != null)
                {
                    progressTracker.SetProgress((float)done / total);
                }
    
                var v = queue.Dequeue();
                foreach (var n in v.GetNeighbors26(1))
                {
                    // we use remiander[i] as a reachable but not yet visited map
                    if (remainder[n])
                    {
                        remainder[n] = false;
                        queue.Enqueue(n);
                    }
                }
            }
            return remainder;
        }

        /// <summary>
        /// Returns the points of the largest 26-connected group in points.
        /// </summary>
        public static IEnumerable<Vector3s> FindLargestConnected(IBitStream points, IProgressTracker progressTracker)
        {
            // Groups are peeled off one by one from the first remaining bit, each measured by the
            // drop in the remaining count, and the seed of the largest is kept, with the first
            // found winning a tie. Example: 10 points in groups of 6 and 4 give counts 6 then 4,
            // so the seed of the 6-point group is kept.
            int max = 0;
            var startMax = default(Vector3s);
            IBitStream remainder = points;
            var total = remainder.Count();
            progressTracker.AddWork(total);
            while (total > 0)
            {
                var start = remainder.GetBits().First(); //start at first point
                // Each call strips the group containing start from the remaining set.
                remainder = FindUnReachablePoints(start, remainder, progressTracker);
                var count = (total - remainder.Count());
                if (count > max)
                {
                    max = count;
                    startMax = start;
                }
                total = remainder.Count(); //remaining = total - last count
            }
            // The winning group is found again from the full set, and its points are those not
            // left unreachable.
            var unreachable = FindUnReachablePoints(startMax, points, progressTracker);
            return points.GetBits().Where(p => !unreachable[p]);
        }

        #endregion

        #region Dijkstras, Plotting Path and Branches

        /// <summary>
        /// Builds a parent-offset map over inside from start, expanding pixels in the order
        /// calcPriority gives and recording path length and discovery order for each pixel reached.
        /// </summary>
        public static unsafe SparceArray<PathInfo> ComputeDijkstrasMap<TPriority>(BitStreamSystem inside, Vector3s start, float zlen, IProgressTracker progressTracker, Func<Vector3s, float, TPriority> calcPriority, Func<Vector3s, float, bool> shouldContinue = null) 
            where TPriority : IComparable<TPriority>
        {
            // pathmap uses the block layout of inside; remainder holds the inside pixels not yet
            // given a parent.
            var pathmap = new SparceArray<PathInfo>(inside.Blocks);
            var remainder = inside.Copy();
            int rog = 0;
            int totallength = inside.Count();
            PriorityQueueHeap<TPriority, Vector3s> queue = new PriorityQueueHeap<TPriority, Vector3s>();
            Vector3s* points = stackalloc Vector3s[26];

            // start is cleared and given distance 0 and a zero parent offset, which is where
            // GetPathEndToStart stops; start need not be inside.
            remainder[start] = false;
            pathmap[start] = new PathInfo()
            {
                Distance = 0,
                ParentOffset = Vector3b.Zero,
            };
            queue.Enqueue(start, calcPriority(start, 0));
            // order numbers pixels in the sequence they receive a parent and is stored as Step.
            long order = 0;
            while (queue.Count > 0)
            {
                if (progressTracker != null) progressTracker.SetProgress((float)rog++ / totallength);
                var v = queue.Dequeue();
                var curdist = pathmap[v].Distance;
                var hashRemain = remainder.GetFastNeighborIndexer(v);
                v.GetNeighbors26(points);
                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];
                    // A pixel is assigned once, when first seen from a dequeued neighbour, and
                    // never revised; its distance is the parent's distance plus the square root of
                    // the z-scaled squared length of the one-pixel move, so the result depends on
                    // the order calcPriority imposes.
                    if (hashRemain[pt])
                    {
                        var newdist = curdist + (float)Math.Sqrt(Vector3s.DistanceSq(v, pt, zlen));

                        hashRemain[pt] = false;
                        pathmap[pt] = new PathInfo()
                        {
                            ParentOffset = new Vector3b((sbyte)(v.X - pt.X), (sbyte)(v.Y - pt.Y), (sbyte)(v.Z - pt.Z)),
                            Distance = newdist,
                            Step = (int)(++order),
                        };

                        // A pixel rejected by shouldContinue keeps its distance and parent but is
                        // not expanded.
                        if (shouldContinue == null || shouldContinue(pt, newdist))
                        {
                            queue.Enqueue(pt, calcPriority(pt, newdist));
                        }
                    }
                }
            }
            return pathmap;
        }

        /// <summary>
        /// Stepped form of ComputeDijkstrasMap driven by a distance map whose entries carry
        /// Closest, as CalculateDistanceFromEdgeStepped fills: it moves step pixels at a time away
        /// from walls and skips pixels without distance info.
        /// </summary>
        public static unsafe SparceArray<PathInfo> ComputeDijkstrasMapStepped<TPriority>(BitStreamSystem inside, SparceArray<DistanceInfo> distmap, Vector3s start, short step, float zlen, IProgressTracker progressTracker, Func<Vector3s, float, TPriority> calcPriority, Func<Vector3s, float, bool> shouldContinue = null) 
            where TPriority : IComparable<TPriority>
        {
            var pathmap = new SparceArray<PathInfo>(inside.Blocks);
            var remainder = inside.Copy();
            int totallength = inside.Count();
            PriorityQueueHeap<TPriority, Vector3s> queue = new PriorityQueueHeap<TPriority, Vector3s>();
            Vector3s* points = stackalloc Vector3s[26];

            remainder[start] = false;
            pathmap[start] = new PathInfo()
            {
                Distance = 0,
                ParentOffset = Vector3b.Zero,
            };
            queue.Enqueue(start, calcPriority(start, 0));
            long order = 0;
            while (queue.Count > 0)
            {
                // Reports one unit done per dequeued pixel; this method adds no work of its own.
                progressTracker.AddDone(1);
                var v = queue.Dequeue();
                var curdist = pathmap[v].Distance;
                // Off-grid pixels away from walls have no entry in a stepped distance map, so
                // virtdist may be empty.
                var virtdist = distmap[v];
                // Within 2 * step of the closest edge, by LargestDim of the offset, the search
                // moves one pixel at a time; farther out it moves step pixels at a time.
                var step2 = (v - virtdist.Closest).LargestDim < (2 * step);
                // The remainder indexer is built for step-sized reach even in dense mode, since a
                // dense neighbour may be pushed out to step distance below.
                var hashRemain = remainder.GetFastNeighborIndexer(v, step);
                v.GetNeighbors26(points, (step2 ? 1 : step));

                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];

                    // Close to a wall, neighbors without distance info are reached with a full step
                    if (step2)
                    {
                        // Close to a wall, a one-pixel neighbour with no distance entry is
                        // replaced by the pixel step times as far in the same direction: with step
                        // 4 and v = (8, 8, 8), an empty (9, 8, 8) becomes (12, 8, 8).
                        if (distmap[pt].IsEmpty)
                        {
                            pt = (pt - v) * step + v;
                        }
                    }

                    if (hashRemain[pt])
                    {
                        // Only pixels carrying distance info are recorded, so the path stays on
                        // pixels the distance field covers.
                        if (!distmap[pt].IsEmpty) 
                        {
                            var newdist = curdist + (float)Math.Sqrt(Vector3s.DistanceSq(v, pt, zlen));

                            hashRemain[pt] = false;
                            // Offsets here can reach step on each axis and are still stored as
                            // sbyte.
                            pathmap[pt] = new PathInfo()
                            {
                                ParentOffset = new Vector3b((sbyte)(v.X - pt.X), (sbyte)(v.Y - pt.Y), (sbyte)(v.Z - pt.Z)),
                                Distance = newdist,
                                Step = (int)(++order),
                            };

                            if (shouldContinue == null || shouldContinue(pt, newdist))
                            {
                                queue.Enqueue(pt, calcPriority(pt, newdist));
                            }
                        }
                    }
                }
            }
            return pathmap;
        }

        // Walk the path from end to start and break off a branch wherever a side path is long enough
        // compared to the distance from the edge at the point where it leaves the path.
        public static TreeNode<Vector3s> FindBranches(SparceArray<PathInfo> pathmap, SparceArray<DistanceInfo> distmap, Vector3s start, Vector3s end, int branchLevels, float minBranchToRadiusRatio, IProgressTracker progressTracker)
        {
            TreeNode<Vector3s> head = null;
            // path lists pixels from end back to start; each new node wraps the previous head, as
            // in MakeTreePath, so head finishes at start with end deepest.
            var path = GetPathEndToStart(pathmap, start, end).ToList();
            var total = path.Count();
            int done = 0;
            // branchLevels below 1 returns the plain path without looking for branches.
            if (branchLevels < 1)
            {
                head = MakeTreePath(pathmap, start, end);
            }
            else
            {
                // lastParent is the path pixel handled just before s, on the end side; (-1, -1,
                // -1) stands for none while s is end.
                Vector3s lastParent = new Vector3s(-1, -1, -1);
                foreach (var s in path)
                {
                    if (progressTracker != null) progressTracker.SetProgress((float)done++ / total);

                    var p = new TreeNode<Vector3s>(s, head);
                    head = p;
                    var curparent = pathmap.GetParent(s);
                    foreach (var neigh in s.GetNeighbors26(1))
                    {
                        // A neighbour whose parent is s but which is neither s's own parent nor
                        // the path pixel just handled starts a side branch.
                        if (pathmap.GetParent(neigh) == s && neigh != curparent && neigh != lastParent)
                        {
                            var branchTip = FindBranchTip(pathmap, neigh, progressTracker);
                            // Branch length is the path-distance gain from s to the farthest tip,
                            // compared with the radius at s: a tip at 30, s at 10 and DistanceSq
                            // 16 give 20 / 4 = 5, which is kept when minBranchToRadiusRatio is
                            // below 5.
                            var branchLength = pathmap[branchTip].Distance - pathmap[s].Distance;
                            var distFromEdge = (float)Math.Sqrt(distmap[s].DistanceSq);
                            if (branchLength / distFromEdge > minBranchToRadiusRatio)
                            {
                                // The branch is traced recursively one level shallower, and the
                                // children of the returned head are hung directly under s's node.
                                foreach (var b in FindBranches(pathmap, distmap, neigh, branchTip, branchLevels - 1, minBranchToRadiusRatio, progressTracker).Children)
                                {
                                    head.AddChild(b);
                                }
                            }
                        }
                    }
                    lastParent = s;
                }
            }
            return head;
        }

        /// <summary>
        /// Stepped form of FindBranches for path maps built with step spacing; progress is counted
        /// in work units per path pixel, recursive calls included.
        /// </summary>
        public static TreeNode<Vector3s> FindBranchesStepped(SparceArray<PathInfo> pathmap, SparceArray<DistanceInfo> distmap, Vector3s start, Vector3s end, int step, int branchLevels, float minBranchToRadiusRatio, IProgressTracker progressTracker)
        {
            TreeNode<Vector3s> head = null;
            var path = GetPathEndToStart(pathmap, start, end).ToList();
            progressTracker.AddWork(path.Count());
            if (branchLevels < 1)
            {
                head = MakeTreePath(pathmap, start, end);
            }
            else
            {
                Vector3s lastParent = new Vector3s(-1, -1, -1);
                foreach (var s in path)
                {
                    progressTracker.AddDone(1);
                    var p = new TreeNode<Vector3s>(s, head);
                    head = p;

                    var curparent = pathmap.GetParent(s);
                    // Side branches are looked for only at neighbours step apart.
                    foreach (var neigh in s.GetNeighbors26(step))
                    {
                        if (pathmap.GetParent(neigh) == s && neigh != curparent && neigh != lastParent)
                        {
                            var branchTip = FindBranchTipStepped(pathmap, neigh, step, progressTracker);
                            var branchLength = pathmap[branchTip].Distance - pathmap[s].Distance;
                            var distFromEdge = (float)Math.Sqrt(distmap[s].DistanceSq);
                            if (branchLength / distFromEdge > minBranchToRadiusRatio)
                            {
                                foreach (var b in FindBranchesStepped(pathmap, distmap, neigh, branchTip, step, branchLevels - 1, minBranchToRadiusRatio, progressTracker).Children)
                                {
                                    head.AddChild(b);
                                }
                            }
                        }
                    }
                    lastParent = s;
                }
            }
            return head;
        }

        // follow all children of start in the path map and return the one furthest along the path
        public static unsafe Vector3s FindBranchTip(SparceArray<PathInfo> pathmap, Vector3s start, IProgressTracker progressTracker)
        {
            // Breadth-first walk down the parent tree: a neighbour is a child of v when its
            // recorded parent is v. The descendant with the largest Distance wins, and start is
            // returned when no descendant has a distance above 0.
            var queue = new Queue<Vector3s>();
            queue.Enqueue(start);
            float maxDist = 0;
            Vector3s tip = start;
            Vector3s* points = stackalloc Vector3s[26];
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                var hash = pathmap.GetFastNeighborIndexer(v);
                v.GetNeighbors26(points);
                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];
                    var info = hash[pt];
                    if (info.GetParent(pt) == v)
                    {
                        queue.Enqueue(pt);
                        if (info.Distance > maxDist)
                        {
                            maxDist = info.Distance;
                            tip = pt;
                        }
                    }
                }
            }
            return tip;
        }

        public static unsafe Vector3s FindBranchTipStepped(SparceArray<PathInfo> pathmap, Vector3s start, int step, IProgressTracker progressTracker)
        {
            var queue = new Queue<Vector3s>();
            queue.Enqueue(start);
            float maxDist = 0;
            Vector3s tip = start;
            Vector3s* points = stackalloc Vector3s[26];
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                // Children are looked for only at offsets of step, with the indexer sized to
                // match.
                var hash = pathmap.GetFastNeighborIndexer(v, step);
                v.GetNeighbors26(points, step);
                for (int i = 0; i < 26; i++)
                {
                    var pt = points[i];
                    var info = hash[pt];
                    if (info.GetParent(pt) == v)
                    {
                        queue.Enqueue(pt);
                        if (info.Distance > maxDist)
                        {
                            maxDist = info.Distance;
                            tip = pt;
                        }
                    }
                }
            }
            return tip;
        }

        // walk the parents from end back to start, stopping early at a pixel without a parent
        public static IEnumerable<Vector3s> GetPathEndToStart(SparceArray<PathInfo> pathMap, Vector3s start, Vector3s end)
        {
            // Lazy iterator: end is yielded first, then each parent in turn; it stops after start
            // or at the first pixel whose parent offset is zero, so a broken chain yields a path
            // that ends short of start.
            var v = end;
            yield return v;
            while (v != start)
            {
                var info = pathMap[v];
                if (info.ParentOffset.Equals(Vector3b.Zero))
                {
                    yield break;
                }
                v = info.GetParent(v);
                yield return v;
            }
        }

        /// <summary>
        /// Extension helper that reads v's entry and returns the parent that entry records for v.
        /// </summary>
        private static Vector3s GetParent(this SparceArray<PathInfo> distMap, Vector3s v)
        {
            return distMap[v].GetParent(v);
        }

        public static TreeNode<Vector3s> MakeTreePath(SparceArray<PathInfo> pathMap, Vector3s start, Vector3s end)
        {
            var path = GetPathEndToStart(pathMap, start, end).ToList();
            // When the walk stopped short of start, a two-node tree from start to end is returned
            // instead.
            if (path.First() != end || path.Last() != start)
            {
                return new TreeNode<Vector3s>(start, new TreeNode<Vector3s>(end));
            }
            // Folding over the end-to-start list wraps each node around the previous one: [E, B,
            // A] builds E, then B over E, then A over B, so the returned head is start.
            return path.Aggregate((TreeNode<Vector3s>)null, (tail, v) => new TreeNode<Vector3s>(v, tail));
        }

        #endregion

        #region Normal Calculations

        public static uint[] SetupMasks()
        {
            // For each of the 26 directions, sets the bits of the other directions less than 2
            // away: (1,0,0) and (1,1,0) differ by 1 and (1,0,0) and (0,1,0) by about 1.41, so both
            // count, while (1,0,0) and (-1,0,0) differ by exactly 2 and do not.
            var masks = new uint[26];
            var points = Vector3s.NeighborSteps26;
            for (int i = 0; i < 26; i++)
            {
                uint mask = 0;
                for (int j = 0; j < 26; j++)
                {
                    if (i != j && (points[i] - points[j]).Length < 2)
                    {
                        mask |= (uint)1 << j;
                    }
                }
                masks[i] = mask;
            }
            return masks;
        }

        public static Vector3 MaskToNormal(uint mask)
        {
            // Sums the direction vectors of the set bits in NeighborSteps26 order and compares the
            // resultant with the summed lengths. Example: only (1,0,0) set gives (1,0,0); (1,0,0)
            // with (-1,0,0) sums to zero, below 0.25 * 2, so Vector3.Zero comes back.
            double total = 0;
            float x = 0, y = 0, z = 0;
            for (int i = 0; i < 26; i++)
            {
                if(((int)mask & (1 << i)) != 0)
                {
                    var v = Vector3s.NeighborSteps26[i];
                    x += v.X;
                    y += v.Y;
                    z += v.Z;
                    total += Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
                }
            }
            var result = new Vector3(x, y, z);
            // The resultant must keep at least a quarter of the total length; otherwise the set
            // directions spread too evenly to give a direction.
            if (result.Length < (float)total * 0.25f)
            {
                return Vector3.Zero;
            }
            return Vector3.Normalize(result);
        }

        #endregion

        #region Writing intermediate files

        public static void WriteSparceArray<T>(SparceArray<T> array, Matrix toWorld, string path, Func<T, byte> calcPixel)
        {
            //write out the 3d image for anaylsis
            var max = (Vector3s)array.Max;
            // The output spans 0 to Max on each axis, so each dimension is Max + 1 pixels and
            // array keys are taken as absolute coordinates.
            int width = max.X + 1;
            int height = max.Y + 1;
            int depth = max.Z + 1;
            var output = new byte[width * height * depth];
            foreach (var v in array)
            {
                var pt = v.Key;
                // Row-major layout with X fastest: width 10 and height 5 put (2, 3, 1) at 1 * 50 +
                // 3 * 10 + 2 = 82; pixels with no entry stay 0.
                output[pt.Z * width * height + pt.Y * width + pt.X] = calcPixel(v.Value);
            }
            TexFileStack.Write(path, width, height, depth, toWorld, output);
        }

        public static void WriteSparceArray<T>(SparceArray<T> array, Matrix toWorld, string path, Func<T, ushort> calcPixel)
        {
            //write out the 3d image for anaylsis
            var max = (Vector3s)array.Max;
            int width = max.X + 1;
            int height = max.Y + 1;
            int depth = max.Z + 1;
            // Same layout as the byte overload, with ushort pixels.
            var output = new ushort[width * height * depth];
            foreach (var v in array)
            {
                var pt = v.Key;
                output[pt.Z * width * height + pt.Y * width + pt.X] = calcPixel(v.Value);
            }
            TexFileStack.Write(path, width, height, depth, toWorld, output);
        }

        public static void WriteBitStream(IBitStream bits, Region3i bounds, Matrix toWorld, string path)
        {
            // Unlike WriteSparceArray, this volume spans only bounds, with a bit-typed region
            // placed at bounds' corner; bits.Fill writes into the output buffer through a memory
            // stream over it before the buffer goes to the file.
            int width = bounds.Width;
            int height = bounds.Height;
            int depth = bounds.Depth;
            PixelRegion region = new PixelRegion(bounds.X1, bounds.Y1, bounds.Z1, width, height, depth, new PixelInfo(PixelType.Bit));
            byte[] output = new byte[width * height * depth];
            PixelStream memstream = new PixelStream(new System.IO.MemoryStream(output), region);
            bits.Fill(memstream);
            TexFileStack.Write(path, width, height, depth, toWorld, output);
        }
        #endregion
    }
}
