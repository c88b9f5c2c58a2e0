/*
 * Helpers for building a lens-gain correction map for a thermal camera frame. Frames are flat
 * row-major arrays. Per-pixel responsivity is taken from a hot and a cold frame at two scene
 * temperatures, and from it a 16-bit gain map is computed. The map is then smoothed: each pixel is
 * high-pass filtered with a 1D median along X and along Y, row and column medians of those results
 * are taken, and both are subtracted from the map. The median work rests on a quickselect routine
 * that uses 1-based arrays, so each median buffer keeps slot 0 unused.
 */
using System;

namespace BosonCustomerGUI
{
    class LensGainUtils
    {
        /// <summary>
        /// Copies the inclusive rectangle of rows ROIStartRow..ROIEndRow and columns
        /// ROIStartCol..ROIEndCol out of a row-major frame with totalColumns per row, in row order.
        /// For example, rows 2..3 and cols 1..2 with totalColumns 5 give 4 values from source
        /// indices 11, 12, 16 and 17.
        /// </summary>
        public static void GetROI(ref short[] input, int ROIStartRow, int ROIEndRow, int ROIStartCol, int ROIEndCol, int totalColumns, out short[] ROIMapData)
        {
            int currentElement;
            int ROIRows = ROIEndRow - ROIStartRow + 1;
            int ROICols = ROIEndCol - ROIStartCol + 1;

            ROIMapData = new short[ROIRows * ROICols];

            currentElement = 0;
            for (int i = ROIStartRow; i <= ROIEndRow; i++)
            {
                for (int j = ROIStartCol; j <= ROIEndCol; j++)
                {
                    // Row-major address: column plus row times the full frame width, not the ROI
                    // width.
                    int inputElement = j + i * totalColumns;
                    ROIMapData[currentElement] = input[inputElement];
                    currentElement++;
                }
            }
        }

        /// <summary>
        /// Rounds each float to the nearest integer and casts it to ushort. Math.Round rounds
        /// halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4. The loop runs over
        /// shortArray.Length, so floatArray must be at least that long.
        /// </summary>
        public static void ConvertFloatArrayToShortArray(float[] floatArray, ushort[] shortArray)
        {
            for (int i = 0; i < shortArray.Length; i++)
            {
                shortArray[i] = (ushort)Math.Round(floatArray[i]);
            }
        }

        /// <summary>
        /// Widens each ushort to float. The caller provides both arrays, and the loop runs over
        /// shortArray.Length.
        /// </summary>
        public static void ConvertShortArrayToFloatArray(ushort[] shortArray, float[] floatArray)
        {
            for (int i = 0; i < shortArray.Length; i++)
            {
                floatArray[i] = (float)(shortArray[i]);
            }
        }

        /// <summary>
        /// Returns the k-th smallest of arr[1..n] (1-based, arr[0] ignored) by quickselect, and
        /// reorders arr in place as it goes. For n = 5 and k = 3 it returns the median. The callers
        /// refill their buffers before each use, so the reordering does no harm there.
        /// </summary>
        public static float select(uint k, uint n, float[] arr) // arr has Range.Range(1,n)
        {
            uint i, ll, r;
            uint left = 1;
            uint right;
            float x, r1;

            right = n;

            while (true)
            {
                // When one or two elements remain, order the pair if needed; position k then holds
                // the answer.
                if (right <= left + 1)
                {
                    if (right == left + 1 && arr[right] < arr[left])
                    {
                        Swap<float>(ref arr[left], ref arr[right]);
                    }
                    r1 = arr[k];
                    break;
                }
                // Median-of-three pivot: move the middle element to left+1, then sort arr[left],
                // arr[left+1] and arr[right]. This leaves arr[left] at or below the pivot and
                // arr[right] at or above it, so both act as sentinels for the scans below.
                i = (left + right) >> 1;
                Swap(ref arr[i], ref arr[left + 1]);
                if (arr[left] > arr[right])
                {
                    Swap(ref arr[left], ref arr[right]);
                }
                if (arr[left + 1] > arr[right])
                {
                    Swap(ref arr[left + 1], ref arr[right]);
                }
                if (arr[left] > arr[left + 1])
                {
                    Swap(ref arr[left], ref arr[left + 1]);
                }

                // Partition: ll scans up past values below the pivot x and r scans down past
                // values above it, swapping out-of-place pairs until the scans cross.
                ll = left + 1;
                r = right;
                x = arr[left + 1];
                while (true)
                {
                    do ll++; while (arr[ll] < x && ll < n);
                    do r--; while (arr[r] > x && r > 1);
                    if (r < ll)
                        break;
                    Swap(ref arr[ll], ref arr[r]);
                }
                // Put the pivot at its final sorted position r.
                arr[left + 1] = arr[r];
                arr[r] = x;

                // Keep only the side that contains k. If r == k, both bounds move and the next
                // iteration ends the search.
                if (r >= k)
                    right = r - 1;
                if (r <= k)
                    left = ll;
            }
            return r1;
        }

        // Swap two values
        static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Vertical median high-pass. Each output pixel is the input pixel minus multiplier times
        /// the median of its column window: the pixel itself plus up to kernelRadius pixels above
        /// and below. When badPixelMap is given, only pixels whose map value is 1 enter the window.
        /// Always returns 0; bad parameters throw ArgumentException instead.
        /// </summary>
        public static int Median1DHighPassFilterY(ref float[] frame, ref uint[] badPixelMap, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            int jj, jBackward, jForward, jMedVec;
            int framePitch = numOfRows * numOfCols;
            float lowerMedian, upperMedian;
            float[] medianVector;
            float[] frameCopy;
            bool countIsEven;

            bool includePixel = true; //access the j'th pixel

            // The kernel radius may not exceed either dimension of the frame, and at least one
            // pass is needed.
            if (frame == null || numOfRows == 0 || numOfCols == 0 ||
                kernelRadius > numOfRows || kernelRadius > numOfCols ||
                numOfPasses < 1)
            {
                throw new ArgumentException("Median1DHighPassFilterY: One or more parameters is invalid.");
            }

            filteredFrame = new float[frame.Length];
            // Size 2*radius+2: slot 0 is left unused for the 1-based select, and slots
            // 1..2*radius+1 hold the centre pixel and its neighbours.
            medianVector = new float[(2 * kernelRadius) + 2];
            frameCopy = new float[framePitch];
            // Medians are read from frameCopy, so later passes can work on the previous pass's
            // output while frame stays untouched.
            for (int j = 0; j < framePitch; j++)
                frameCopy[j] = frame[j];

            for (int pass = 1; pass <= numOfPasses; pass++)
            {
                for (int i = 0; i < numOfRows; i++)
                {
                    for (int j = 0; j < numOfCols; j++)
                    {
                        jj = (i * numOfCols) + j;

                        // If current pixel is bad, don't include in median
                        if (badPixelMap != null)
                            if (badPixelMap[jj] == 1)
                                includePixel = true;
                            else
                                includePixel = false;
                            
                         // medianVector is indexed from 1 to make math.net select float vector implementation work
                        if (includePixel == true)
                        {
                            medianVector[1] = frameCopy[jj];
                            jMedVec = 1;
                        }
                        else
                        {
                            jMedVec = 0;
                        }

                        // Stepping by numOfCols moves one row up or down in the same column. The
                        // range check drops neighbours beyond the top or bottom edge, so edge
                        // windows are shorter. With radius 5 on row 0, only 5 pixels below plus
                        // the pixel itself are gathered.
                        for (int radialIndex = 1; radialIndex <= kernelRadius; radialIndex++)
                        {
                            jBackward = jj - (radialIndex * numOfCols);
                            if (jBackward >= 0 && jBackward <= (framePitch - 1))
                            {
                                if (badPixelMap != null)
                                    if (badPixelMap[jBackward] == 1)
                                        includePixel = true;
                                    else
                                        includePixel = false;

                                if (includePixel == true)
                                    medianVector[++jMedVec] = frameCopy[jBackward];
                            }

                            jForward = jj + (radialIndex * numOfCols);
                            if (jForward >= 0 && jForward <= (framePitch - 1))
                            {
                                if (badPixelMap != null)
                                    if (badPixelMap[jForward] == 1)
                                        includePixel = true;
                                    else
                                        includePixel = false;

                                if (includePixel == true)
                                    medianVector[++jMedVec] = frameCopy[jForward];
                            }
                        }

                        float medianValue = 0;
                        // For an even count, the median is the mean of the two middle values. For
                        // the 6-value edge window, that is the mean of the 3rd and 4th smallest.
                        if (jMedVec % 2 == 0)
                            countIsEven = true;
                        else
                            countIsEven = false;

                        if (jMedVec > 0)
                        {
                            if (countIsEven == false) // N is odd
                            {
                                medianValue = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, medianVector);
                            }
                            else // N is even
                            {
                                // Both selects work on the same buffer. The first call only
                                // reorders it, and the second still finds its rank among the same
                                // values.
                                lowerMedian = select((uint)(jMedVec / 2), (uint)jMedVec, medianVector); // indexed 1 internally
                                upperMedian = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, medianVector); // indexed 1 internally
                                medianValue = (float)((lowerMedian + upperMedian) / 2);
                            }
                        }
                        else
                            medianValue = 0;

                        // The subtraction always uses the original frame, not frameCopy. With
                        // several passes, only the median comes from the previous pass's result.
                        filteredFrame[jj] = frame[jj] - medianValue * multiplier;
                    }
                }
                // Between passes, the filtered output becomes the source for the next pass's
                // medians.
                if (numOfPasses > 1 && pass < numOfPasses)
                {
                    for (int j = 0; j < framePitch; j++)
                        frameCopy[j] = filteredFrame[j];
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts a ushort frame to float and runs the vertical filter without a bad-pixel map.
        /// </summary>
        public static int Median1DHighPassFilterY(ref ushort[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            float[] framef = new float[frame.Length];
            ConvertShortArrayToFloatArray(frame, framef);
            return Median1DHighPassFilterY(ref framef, numOfRows, numOfCols, kernelRadius, numOfPasses, multiplier, out filteredFrame);
        }

        /// <summary>
        /// Runs the vertical filter with a null bad-pixel map. includePixel then stays true, so
        /// every pixel in the window counts.
        /// </summary>
        public static int Median1DHighPassFilterY(ref float[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            uint[] badPixelMap = null;
            return Median1DHighPassFilterY(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadius, numOfPasses, multiplier, out filteredFrame);
        }

       /// <summary>
       /// Gives every pixel in row i the median of that row. The output has input's length and
       /// layout. For example, the row [3, 1, 4, 2] has an even count, so its median is (2 + 3) / 2
       /// = 2.5, and all four pixels get 2.5.
       /// </summary>
       public static void GenerateRowVector(ref float[] input, ushort numOfRows, ushort numOfCols, out float[] correctiveVector)
        {
            int j, jMedVec;
            float medianValue = 0;
            float lowerMedian, upperMedian;
            if (input == null || numOfRows == 0 || numOfCols == 0)
            {
                throw new ArgumentException("GenerateRowVector: One or more parameters is invalid.");
            }

            correctiveVector = new float[input.Length];
            // One extra slot so the row can be stored 1-based at indices 1..numOfCols for select.
            float[] rowVector = new float[numOfCols + 1];
            bool countIsEven;

            for (int i = 0; i < numOfRows; i++)
            {
                // vector is indexed from 1 to make math.net select float vector implementation work
                for (int j2 = 0; j2 < numOfCols; j2++)
                {
                    j = (i * numOfCols) + j2;
                    rowVector[j2 + 1] = input[j];
                }

                // Every value in the row counts, so the count is always numOfCols.
                jMedVec = numOfCols;

                if (jMedVec % 2 == 0)
                    countIsEven = true;
                else
                    countIsEven = false;

                if (countIsEven == false) // N is odd
                {
                    medianValue = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, rowVector);
                }
                else // N is even
                {
                    lowerMedian = select((uint)(jMedVec / 2), (uint)jMedVec, rowVector); // indexed 1 internally
                    upperMedian = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, rowVector); // indexed 1 internally
                    medianValue = (float)((lowerMedian + upperMedian) / 2);
                }

                // Go across the ith row and set the columns to the medianValue
                for (int j2 = 0; j2 < numOfCols; j2++)
                {
                    j = (i * numOfCols) + j2;
                    correctiveVector[j] = medianValue;
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of Median1DHighPassFilterY. The window is the pixel plus up to
        /// kernelRadius neighbours to its left and right in the same row, with the same bad-pixel
        /// rule, pass handling and output formula.
        /// </summary>
        public static int Median1DHighPassFilterX(ref float[] frame, ref uint[] badPixelMap, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            int jj, jBackward, jForward, jMedVec;
            int framePitch = numOfRows * numOfCols;
            float lowerMedian, upperMedian;
            float[] medianVector;
            float[] frameCopy;
            bool countIsEven;

            bool includePixel = true; //access the j'th pixel

            if (frame == null || numOfRows == 0 || numOfCols == 0 ||
                kernelRadius > numOfRows || kernelRadius > numOfCols ||
                numOfPasses < 1)
            {
                throw new ArgumentException("Median1DHighPassFilter: One or more parameters is invalid.");
            }

            filteredFrame = new float[frame.Length];
            medianVector = new float[(2 * kernelRadius) + 2];
            frameCopy = new float[framePitch];
            for (int j = 0; j < framePitch; j++)
                frameCopy[j] = frame[j];

            for (int pass = 1; pass <= numOfPasses; pass++)
            {
                for (int i = 0; i < numOfRows; i++)
                {
                    for (int j = 0; j < numOfCols; j++)
                    {
                        jj = (i * numOfCols) + j;

                        // If current pixel bad, don't include in median
                        if (badPixelMap != null)
                            if (badPixelMap[jj] == 1)
                                includePixel = true;
                            else
                                includePixel = false;

                        // medianVector is indexed from 1 to make math.net select float vector implementation work
                        if (includePixel == true)
                        {
                            medianVector[1] = frameCopy[jj];
                            jMedVec = 1;
                        }
                        else
                        {
                            jMedVec = 0;
                        }

                        for (int radialIndex = 1; radialIndex <= kernelRadius; radialIndex++)
                        {
                            // A step of 1 moves one column left. The extra lower bound i*numOfCols
                            // keeps the window from wrapping into the end of the previous row.
                            jBackward = jj - (radialIndex);
                            if (jBackward >= 0 && jBackward <= (framePitch - 1) && jBackward >= i * numOfCols)
                            {
                                if (badPixelMap != null)
                                    if (badPixelMap[jBackward] == 1)
                                        includePixel = true;
                                    else
                                        includePixel = false;
                                
                                if (includePixel == true)
                                    medianVector[++jMedVec] = frameCopy[jBackward];
                            }
                            jForward = jj + radialIndex;

                            // The upper bound (i+1)*numOfCols keeps the window from wrapping into
                            // the start of the next row.
                            if (jForward >= 0 && jForward <= (framePitch - 1) && jForward < (i + 1) * numOfCols)
                            {
                                if (badPixelMap != null)
                                    if (badPixelMap[jForward] == 1)
                                        includePixel = true;
                                    else
                                        includePixel = false;
                                
                                if (includePixel == true)
                                    medianVector[++jMedVec] = frameCopy[jForward];
                            }
                        }
                        float medianValue = 0;
                        if (jMedVec % 2 == 0)
                            countIsEven = true;
                        else
                            countIsEven = false;

                        if (jMedVec > 0)
                        {
                            if (countIsEven == false) // N is odd
                            {
                                medianValue = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, medianVector);
                            }
                            else // N is even
                            {
                                lowerMedian = select((uint)(jMedVec / 2), (uint)jMedVec, medianVector); // indexed 1 internally
                                upperMedian = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, medianVector); // indexed 1 internally
                                medianValue = (float)((lowerMedian + upperMedian) / 2);
                            }
                        }
                        else
                            medianValue = 0;

                        // As in the vertical filter: original pixel minus the weighted median.
                        filteredFrame[jj] = frame[jj] - medianValue * multiplier;
                    }
                }
                if (numOfPasses > 1 && pass < numOfPasses)
                {
                    for (int j = 0; j < framePitch; j++)
                        frameCopy[j] = filteredFrame[j];
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts a ushort frame to float and runs the horizontal filter without a bad-pixel map.
        /// </summary>
        public static int Median1DHighPassFilterX(ref ushort[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            float[] framef = new float[frame.Length];
            ConvertShortArrayToFloatArray(frame, framef);
            return Median1DHighPassFilterX(ref framef, numOfRows, numOfCols, kernelRadius, numOfPasses, multiplier, out filteredFrame);
        }

        /// <summary>
        /// Runs the horizontal filter with a null bad-pixel map, so every pixel in the window
        /// counts.
        /// </summary>
        public static int Median1DHighPassFilterX(ref float[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadius, ushort numOfPasses, float multiplier, out float[] filteredFrame)
        {
            uint[] badPixelMap = null;
            return Median1DHighPassFilterX(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadius, numOfPasses, multiplier, out filteredFrame);
        }

        /// <summary>
        /// Column counterpart of GenerateRowVector: every pixel in column j2 gets the median of
        /// that column, with the same even-count averaging.
        /// </summary>
        public static void GenerateColumnVector(ref float[] input, ushort numOfRows, ushort numOfCols, out float[] correctiveVector)
        {
            int j, jMedVec;
            float medianValue = 0;
            float lowerMedian, upperMedian;
            if (input == null || numOfRows == 0 || numOfCols == 0)
            {
                throw new ArgumentException("GenerateColumnVector: One or more parameters is invalid.");
            }

            correctiveVector = new float[input.Length];
            // 1-based buffer of numOfRows values for select.
            float[] columnVector = new float[numOfRows + 1];
            bool countIsEven;

            for (int j2 = 0; j2 < numOfCols; j2++)
            {
                // vector is indexed from 1 to make math.net select float vector implementation work
                for (int i = 0; i < numOfRows; i++)
                {
                    j = (i * numOfCols) + j2;
                    columnVector[i + 1] = input[j];
                }

                jMedVec = numOfRows;

                if (jMedVec % 2 == 0)
                    countIsEven = true;
                else
                    countIsEven = false;

                if (countIsEven == false) // N is odd
                {
                    medianValue = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, columnVector);
                }
                else // N is even
                {
                    lowerMedian = select((uint)(jMedVec / 2), (uint)jMedVec, columnVector); // indexed 1 internally
                    upperMedian = select((uint)(jMedVec / 2 + 1), (uint)jMedVec, columnVector); // indexed 1 internally
                    medianValue = (float)((lowerMedian + upperMedian) / 2);
                }

                // Go down the jth column and set the rows to the medianValue
                for (int i = 0; i < numOfRows; i++)
                {
                    j = (i * numOfCols) + j2;
                    correctiveVector[j] = medianValue;
                }
            }
        }

        /// <summary>
        /// Returns 0 on success. On a length mismatch it returns -1, and difference is the
        /// zero-filled array already allocated at the minuend's length.
        /// </summary>
        public static int SubtractVectors(ref short[] minuend, ref float[] subtrahend, out float[] difference)
        {
            // Subtract a float vector from a short vector and return the difference as a float vector
            difference = new float[minuend.Length];
            if (minuend.Length != subtrahend.Length)
                return -1;

            for (int j = 0; j < minuend.Length; j++)
            {
                difference[j] = (float)(((float)minuend[j]) - (subtrahend[j]));
            }
            return 0;
        }

        /// <summary>
        /// Same element-wise subtraction and -1 length check, for two short arrays.
        /// </summary>
        public static int SubtractVectors(ref short[] minuend, ref short[] subtrahend, out float[] difference)
        {
            // Subtract a short vecto from a short vector and return the difference as a float vector
            difference = new float[minuend.Length];
            if (minuend.Length != subtrahend.Length)
                return -1;

            for (int j = 0; j < minuend.Length; j++)
            {
                difference[j] = (float)(minuend[j] - ((float)subtrahend[j]));
            }
            return 0;
        }

        /// <summary>
        /// Float version. MetaMedianFilter calls it without checking the result.
        /// </summary>
        public static int SubtractVectors(ref float[] minuend, ref float[] subtrahend, out float[] difference)
        {
            // Subtract a float vector form a float vector and return a float vector
            difference = new float[minuend.Length];
            if (minuend.Length != subtrahend.Length)
                return -1; 

            for (int j = 0; j < minuend.Length; j++)
            {
                difference[j] = (float)(minuend[j] - subtrahend[j]);
            }
            return 0;
        }

        /// <summary>
        /// Same subtraction, but result j goes to slot j+1. Slot 0 stays 0 and the array is one
        /// longer than the inputs, ready for the 1-based select.
        /// </summary>
        public static int SubtractVectors1BasedOut(ref float[] minuend, ref float[] subtrahend, out float[] difference)
        {
            // Subtract a float vector from a float vector and return a difference vector where the first element is 1, not 0
            difference = new float[minuend.Length + 1];
            if (minuend.Length != subtrahend.Length)
                return -1;

            for (int j = 0; j < minuend.Length; j++)
            {
                difference[j + 1] = (float)(minuend[j] - subtrahend[j]);
            }
            return 0;
        }

        /// <summary>
        /// Each result is the scalar minus the element: minuend 10 with [3, 4] gives [7, 6]. There
        /// is no length check, so it always returns 0.
        /// </summary>
        public static int SubtractVectors(ref float minuend, ref float[] subtrahend, out float[] difference)
        {
            // Subtract a float(scalar) from a float vector and return a float vector
            difference = new float[subtrahend.Length];
            for (int j = 0; j < subtrahend.Length; j++)
            {
                difference[j] = (float)(minuend - subtrahend[j]);
            }
            return 0;
        }

        /// <summary>
        /// Two-axis smoothing. Both 1D high-pass filters run on the same input frame. Column
        /// medians of the horizontal result and row medians of the vertical result are then
        /// subtracted from the original frame in turn. Return codes of the inner calls are not
        /// checked.
        /// </summary>
        public static int MetaMedianFilter(ref float[] frame, ref uint[] badPixelMap, ushort numOfRows, ushort numOfCols, ushort kernelRadiusX, ushort kernelRadiusY, ushort numOfPasses, float multiplierX, float multiplierY, out float[] filteredFrame)
        {
            // Compute horizontal 1D high-pass filter
            float[] horz1DFilteredData;
            Median1DHighPassFilterX(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadiusX, numOfPasses, multiplierX, out horz1DFilteredData);

            // Compute horizontal column vector (each value IS the vertical correction factor to apply)
            float[] horzVector;
            // After horizontal high-pass filtering, each column's median measures how far that
            // column sits from its row neighbours, and it becomes that column's offset.
            GenerateColumnVector(ref horz1DFilteredData, numOfRows, numOfCols, out horzVector);

            // Compute vertical 1D high-pass filter
            float[] vert1DFilteredData;
            Median1DHighPassFilterY(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadiusY, numOfPasses, multiplierY, out vert1DFilteredData);

            // Compute vertical row vector (each value IS the horizontal correction factor to apply)
            float[] vertVector;
            // Likewise, each row's median of the vertical high-pass result becomes that row's
            // offset.
            GenerateRowVector(ref vert1DFilteredData, numOfRows, numOfCols, out vertVector);

            // Correct the original subtracted vertical data flow with the horizontal data flow correction factors
            float[] subtractedFrame;
            // Result = frame − column offsets − row offsets, element by element.
            SubtractVectors(ref frame, ref horzVector, out subtractedFrame);
            SubtractVectors(ref subtractedFrame, ref vertVector, out filteredFrame);

            return 0;
        }

        public static int MetaMedianFilter(ref float[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadiusX, ushort kernelRadiusY, ushort numOfPasses, float multiplierX, float multiplierY, out float[] filteredFrame)
        {
            uint[] badPixelMap = null;
            return MetaMedianFilter(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadiusX, kernelRadiusY, numOfPasses, multiplierX, multiplierY, out filteredFrame);
        }

        /// <summary>
        /// ushort entry point. The frame is widened to float, filtered, then rounded back to
        /// ushort. The filteredFramef array allocated here is replaced by the out parameter of the
        /// float overload.
        /// </summary>
        public static int MetaMedianFilter(ref ushort[] frame, ref uint[] badPixelMap, ushort numOfRows, ushort numOfCols, ushort kernelRadiusX, ushort kernelRadiusY, ushort numOfPasses, float multiplierX, float multiplierY, out ushort[] filteredFrame)
        {
            float[] framef = new float[frame.Length];
            float[] filteredFramef = new float[frame.Length];
            ConvertShortArrayToFloatArray(frame, framef);
            MetaMedianFilter(ref framef, ref badPixelMap, numOfRows, numOfCols, kernelRadiusX, kernelRadiusY, numOfPasses, multiplierX, multiplierY, out filteredFramef);
            filteredFrame = new ushort[frame.Length];
            ConvertFloatArrayToShortArray(filteredFramef, filteredFrame);
            return 0;
        }

        public static int MetaMedianFilter(ref ushort[] frame, ushort numOfRows, ushort numOfCols, ushort kernelRadiusX, ushort kernelRadiusY, ushort numOfPasses, float multiplierX, float multiplierY, out ushort[] filteredFrame)
        {
            uint[] badPixelMap = null;
            // Runs the ushort version with a null bad-pixel map, so every pixel counts.
            return MetaMedianFilter(ref frame, ref badPixelMap, numOfRows, numOfCols, kernelRadiusX, kernelRadiusY, numOfPasses, multiplierX, multiplierY, out filteredFrame);
        }

        /// <summary>
        /// Mean per-pixel responsivity, (hot − cold) / (hotSceneTemp − coldSceneTemp), scaled by
        /// responsivityMultiplier. For example, hot 1200, cold 1000, 35 and 25 degrees give 20 for
        /// that pixel. The ushort difference is computed as int, so a pixel with cold above hot
        /// adds a negative term.
        /// </summary>
        public static double ComputeLensGainResponsivityAverage(ref ushort[] hotFrame, ref ushort[] coldFrame, double hotSceneTemp, double coldSceneTemp, double responsivityMultiplier)
        {
            double sum = 0;
            double avg = 0;

            if (hotFrame == null || coldFrame == null || hotFrame.Length != coldFrame.Length)
            {
                throw new ArgumentException("ComputeLensGainResponsivityAverage: One or more parameters is invalid.");
            }
            int framePitch = hotFrame.Length; 

            for (int j = 0; j < framePitch; j++)
            {
                sum += ((double)(hotFrame[j] - coldFrame[j]) / (hotSceneTemp - coldSceneTemp));
            }
            // The division by the pixel count comes before the multiplier. Empty frames make this
            // 0/0, giving NaN for a double.
            avg = sum / framePitch * responsivityMultiplier;

            return avg;
        }

        public static double ComputeLensGainResponsivityAverage(ref ushort[] hotFrame, ref ushort[] coldFrame, double hotSceneTemp, double coldSceneTemp)
        {
            // Same average with a multiplier of 1.0.
            return ComputeLensGainResponsivityAverage(ref hotFrame, ref coldFrame, hotSceneTemp, coldSceneTemp, 1.0);
        }

        /// <summary>
        /// Per-pixel gain is 0x2000 * respAvg / pixel responsivity. A pixel matching respAvg gets
        /// 0x2000, and a more responsive pixel gets less: respAvg 40 with a pixel at 50 gives
        /// 6553.6, truncated to 6553. A gain above 65535 is held at 65535.
        /// </summary>
        public static void ComputeLensGainCorrectiveMap(ref ushort[] hotFrame, ref ushort[] coldFrame, double hotSceneTemp, double coldSceneTemp, double respAvg, out ushort[] lensGain)
        {
            double currResp;

            if (hotFrame == null || coldFrame == null || hotFrame.Length != coldFrame.Length)
            {
                throw new ArgumentException("ComputeLensGainCorrectiveMap: One or more parameters is invalid.");
            }
            int framePitch = hotFrame.Length;
            lensGain = new ushort[framePitch];

            for (int j = 0; j < framePitch; j++)
            {
                currResp = (double)(hotFrame[j] - coldFrame[j]) / (hotSceneTemp - coldSceneTemp);
                // A pixel with no positive response, or one at or above 65535, gets the neutral
                // gain 0x2000 instead of a ratio. This also avoids dividing by zero.
                if (currResp <= 0 || currResp >= UInt16.MaxValue)
                    lensGain[j] = 0x2000;
                else
                    lensGain[j] = (ushort)Math.Min(0x2000 * (respAvg / currResp), UInt16.MaxValue);
            }
        }

        /// <summary>
        /// Builds the filtered lens-gain map. First respAvg is found, from the whole frame or from
        /// a central 16x16 block when useCenterROI is set. Then raw per-pixel gains are computed
        /// against respAvg and smoothed with MetaMedianFilter.
        /// </summary>
        public static void CalculateLensGain(ref ushort[] hotFrame, ref ushort[] coldFrame, double hotSceneTemp, double coldSceneTemp, ushort numActiveRows, ushort captureRows, ushort captureCols, out ushort[] filteredLensGain, double responsivityMultiplier, bool useCenterROI)
        {
            double respAvg = 0.0;

            ushort[] lensGain;

            if (useCenterROI)
            {
                // Calculate respAvg using ROI looking only at middle 16x16 window
                int centerROISize = 16;
                // The block is centred on the frame: for 240 rows it spans rows 120 − 8 = 112
                // through 120 + 8 − 1 = 127, which is 16 rows. The columns are computed the same
                // way from captureCols.
                int ROIStartRow = (int)(Math.Floor(captureRows / 2.0) - Math.Ceiling(centerROISize/2.0));
                int ROIEndRow = (int)(Math.Floor(captureRows / 2.0) + Math.Ceiling(centerROISize / 2.0) - 1);
                int ROIStartCol = (int)(Math.Floor(captureCols / 2.0) - Math.Ceiling(centerROISize / 2.0));
                int ROIEndCol = (int)(Math.Floor(captureCols / 2.0) + Math.Ceiling(centerROISize / 2.0) - 1);
                ushort[] hotFrameROI, coldFrameROI;
                // The ROI is cut through Globals.GetROI, which takes ushort arrays. The short[]
                // helper in this class does not accept them.
                Globals.GetROI(ref hotFrame, ROIStartRow, ROIEndRow, ROIStartCol, ROIEndCol, captureCols, out hotFrameROI);
                Globals.GetROI(ref coldFrame, ROIStartRow, ROIEndRow, ROIStartCol, ROIEndCol, captureCols, out coldFrameROI);

                respAvg = LensGainUtils.ComputeLensGainResponsivityAverage(ref hotFrameROI, ref coldFrameROI, hotSceneTemp, coldSceneTemp, responsivityMultiplier);
            }
            else 
            {
                respAvg = LensGainUtils.ComputeLensGainResponsivityAverage(ref hotFrame, ref coldFrame, hotSceneTemp, coldSceneTemp, responsivityMultiplier);
            }
            // The gain map always covers the full frame, even when respAvg came from the ROI.
            LensGainUtils.ComputeLensGainCorrectiveMap(ref hotFrame, ref coldFrame, hotSceneTemp, coldSceneTemp, respAvg, out lensGain);

            // Fixed smoothing settings: a 5-pixel radius on each axis (11-pixel windows inside the
            // frame), one pass, and full weight for both offsets.
            ushort kernelRadiusX = 5;
            ushort kernelRadiusY = 5;
            ushort numPasses = 1;
            float xWeight = 1;
            float yWeight = 1;

            uint[] badPixelMap = null;
            // A null bad-pixel map means every gain value enters the medians. Frame dimensions
            // come from captureRows and captureCols.
            LensGainUtils.MetaMedianFilter(ref lensGain, ref badPixelMap, captureRows, captureCols, kernelRadiusX, kernelRadiusY, numPasses, xWeight, yWeight, out filteredLensGain);
        }
    }
}
