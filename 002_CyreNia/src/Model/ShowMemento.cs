using System;
using System.Collections.Generic;
using System.Linq;

namespace CyreNia.Model
{
    /// <summary>
    /// Snapshot of a show, compared with a later one to tell whether the show has unsaved changes.
    /// </summary>
    public class ShowMemento : IEquatable<ShowMemento>
    {
        public ShowMemento(Show show)
        {
            this.Id = show.Id;
            this.Name = show.Name;
            this.MediaLocation = show.MediaLocation;

            // Cannot pass Profiles as refference because timestamps might change
            this.Profiles = new Dictionary<Guid, ProfileMemento>();
            // Keyed by profile Id, and Dictionary.Add throws if two profiles share an Id.
            show.Profiles.ToList().ForEach(p => this.Profiles.Add(p.Id, new ProfileMemento(p)));
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string MediaLocation { get; private set; }

        public Dictionary<Guid, ProfileMemento> Profiles { get; private set; }

        #region IEquatable<ShowMemento> Members
        /// <summary>
        /// Compare if supplied object is equal
        /// </summary>
        public bool Equals(ShowMemento other)
        {
            //Check whether the compared object is null. 
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            //Check whether the compared object references the same data. 
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            //Check whether the id and name are equal. 
            if (!Id.Equals(other.Id) || !string.Equals(Name, other.Name))
            {
                return false;
            }

            // Media File and location
            if (!string.Equals(MediaLocation, other.MediaLocation, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Check if keys and values are equal
            if (this.Profiles.Except(other.Profiles).Any() || other.Profiles.Except(this.Profiles).Any())
            {
                return false;
            }

            // If all conditions are met, return true.
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals(obj as ShowMemento);
        }

        /// <summary>
        /// Hashing only Id keeps equal mementos on equal hashes, since Equals requires matching
        /// Ids.
        /// </summary>
        public override int GetHashCode()
        {
            //Get hash code for the Id field. 
            return Id.GetHashCode();
        }
        #endregion
    }
}
