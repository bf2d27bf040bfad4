/*
 * Bundles one dialog check's window size, occupancy, element count, clipping and overflow flags,
 * and verdict.
 */
namespace Suite.Diagnostics;

/// <summary>
/// Readonly record struct: instances compare by value and cannot change after construction.
/// </summary>
public readonly record struct DialogStyleMeasurement(
    double WindowWidth,
    double WindowHeight,
    double Occupancy,
    int VisibleElements,
    bool HasClipping,
    bool HasOverflow,
    bool Passed,
    string Note);
