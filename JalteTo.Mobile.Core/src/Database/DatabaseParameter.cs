/*
 * A single stored row holding the applied schema version (0 when new) and an optional last sync
 * time.
 */
using System;
using SQLite;
using JalteTo.Mobile.Core.Models.Base;

namespace JalteTo.Mobile.Core.Database
{
    public class DatabaseParameter : BaseModel
    {
        public int CurrentSchemaVersion { get; set; }
        public DateTime? LastSyncAt { get; set; }
        public DatabaseParameter()
        {
        }
    }
}
