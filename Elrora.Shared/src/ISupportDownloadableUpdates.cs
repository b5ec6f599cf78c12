/*
 * Implementers expose a single get-only Uri, UpdateManifestUrl, for callers to read.
 */
using System;

namespace Elrora.Shared
{
    public interface ISupportDownloadableUpdates
    {
        Uri UpdateManifestUrl { get; }
    }

}
