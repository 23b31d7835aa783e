/*
 * Bundles the record lists of a world map: four lists of MapSector.SectorObject, plus lists of
 * prop spawns, texture tiles, beacons, wandering actors, sequence counters and scene objects, and
 * an optional owning ItemGroup. Every list starts empty and Owner starts null. WorldMap creates
 * one of these as its Registry.
 */
using System;
using System.Collections.Generic;
public sealed partial class AppContext
{
    public sealed class RecordSet
    {
        /// <summary>
        /// PrimaryRecords and SecondaryRecords share one declaration but are two separate lists.
        /// </summary>
        public System.Collections.Generic.List<MapSector.SectorObject> PrimaryRecords = new List<MapSector.SectorObject>(),
                                          SecondaryRecords = new List<MapSector.SectorObject>();
        public System.Collections.Generic.List<MapSector.PropSpawn> Segments = new List<MapSector.PropSpawn>();
        public System.Collections.Generic.List<MapSector.TextureTile> Pairs = new List<MapSector.TextureTile>();
        public System.Collections.Generic.List<MapSector.SectorObject> TertiaryRecords = new List<MapSector.SectorObject>();
        public List<WanderingActor> Entries = new List<WanderingActor>();
        public List<SequenceCounter> Markers = new List<SequenceCounter>();
        public System.Collections.Generic.List<MapSector.SectorObject> Fallbacks = new List<MapSector.SectorObject>();
        public System.Collections.Generic.List<MapSector.Beacon> Tags = new List<MapSector.Beacon>();
        public List<SceneObject> Bindings = new List<SceneObject>();
        public AppContext.ItemGroup Owner = null;
    }
}
