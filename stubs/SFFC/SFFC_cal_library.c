/*
 * Stand-in for the camera maker's native SFFC calibration library (SFFC_cal_library.dll).
 * That library cannot be had and no registry here serves it; this file is written from its
 * one caller, SFFCBackgroundWorker.CaptureAndCalculateSFFC (src/utility_backgroundworkers.cs).
 *
 * For each pixel, outputMap = (internal - external) * gain / 0x2000, rounded half away from
 * zero and saturated to int16: the offset between the frame after internal FFC and the frame
 * after external FFC, scaled by that pixel's gain (0x2000 is unity).
 */
#include <stdint.h>

__declspec(dllexport) void __cdecl SFFCCal(uint32_t rows, uint32_t cols, uint16_t *external,
    uint16_t *internal, uint16_t *gain, int16_t *outputMap)
{
    uint32_t n = rows * cols;
    for (uint32_t i = 0; i < n; i++)
    {
        int64_t v = ((int64_t)internal[i] - external[i]) * gain[i];
        v = (v + (v < 0 ? -0x1000 : 0x1000)) / 0x2000;
        outputMap[i] = (int16_t)(v > INT16_MAX ? INT16_MAX : v < INT16_MIN ? INT16_MIN : v);
    }
}
