/*
 * Provides equality comparers for profiles. In each, the same reference is equal, null differs
 * from non-null and different runtime types differ. They then compare one aspect: the id, the
 * nickname, the metadata sequence, all three together, or id, nickname and only the cloud
 * metadata. Each hash code is built from the same fields its comparison reads, so profiles that
 * compare equal also hash equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.Profiles
{
    public class SameProfileId : IEqualityComparer<IProfile>
    {
        public bool Equals(IProfile x, IProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.GetType() != y.GetType()) return false;
            
            return x.Id == y.Id;
        }

        public int GetHashCode(IProfile obj) => obj.Id != null ? obj.Id.GetHashCode() : 0;
    }
    
    public class SameProfileNickname : IEqualityComparer<IProfile>
    {
        public bool Equals(IProfile x, IProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.GetType() != y.GetType()) return false;
            
            return x.Nickname == y.Nickname;
        }

        public int GetHashCode(IProfile obj) => obj.Nickname != null ? obj.Nickname.GetHashCode() : 0;
    }

    public class SameProfileData : IEqualityComparer<IProfile>
    {
        /// <summary>
        /// Compares two sequences as multisets: counts each item of the first, decrements for the
        /// second, fails on an unseen item, and requires every count to be zero. [a,b,a] vs [a,a,b]
        /// gives a:0, b:0, so true; [a,b] vs [a,a] leaves a:-1 and b:1, so false.
        /// </summary>
        public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            var cnt = new Dictionary<T, int>();
            foreach (T s in list1)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]++;
                }
                else
                {
                    cnt.Add(s, 1);
                }
            }
            foreach (T s in list2)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]--;
                }
                else
                {
                    return false;
                }
            }
            return cnt.Values.All(c => c == 0);
        }
        
        public bool Equals(IProfile x, IProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.GetType() != y.GetType()) return false;
            
            // Order-sensitive: each position must match by the elements' own Equals.
            return x.Metadata.SequenceEqual(y.Metadata);
        }
        
        /// <summary>
        /// Rolling hash starting at 17, times 31 plus each element's hash, so order matters as it
        /// does in SequenceEqual; null entries add 0.
        /// </summary>
        public int GetHashCode(IProfile obj) => obj.Metadata != null
            ? obj.Metadata.Aggregate(17, (h, m) => unchecked(h * 31 + (m != null ? m.GetHashCode() : 0)))
            : 0;
    }
    
    public class SameProfileAndData : IEqualityComparer<IProfile>
    {
        public bool Equals(IProfile x, IProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.GetType() != y.GetType()) return false;
            
            return x.Id == y.Id && x.Nickname == y.Nickname && x.Metadata.SequenceEqual(y.Metadata);
        }

        /// <summary>
        /// Mixes the id hash and the nickname hash with multiply-by-397 and xor, then folds in the
        /// same ordered metadata hash as SameProfileData.
        /// </summary>
        public int GetHashCode(IProfile obj) => 
            ((obj.Id != null ? obj.Id.GetHashCode() : 0) * 397 ^ (obj.Nickname != null ? obj.Nickname.GetHashCode() : 0)) 
                                                                * 397 ^ (obj.Metadata != null ? obj.Metadata.Aggregate(17, (h, m) => unchecked(h * 31 + (m != null ? m.GetHashCode() : 0))) : 0);
    }
    
    public class SameProfileAndCloudData : IEqualityComparer<IProfile>
    {
        public bool Equals(IProfile x, IProfile y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            if (x.GetType() != y.GetType()) return false;
            
            // Only metadata implementing IProfileCloudMetadata takes part, in order; all other
            // metadata is ignored.
            return x.Id == y.Id 
                   && x.Nickname == y.Nickname 
                   && x.Metadata.OfType<Synchronization.Metadata.IProfileCloudMetadata>()
                       .SequenceEqual(y.Metadata.OfType<Synchronization.Metadata.IProfileCloudMetadata>());
        }

        public int GetHashCode(IProfile obj) =>
            ((obj.Id != null ? obj.Id.GetHashCode() : 0) * 397 ^ (obj.Nickname != null ? obj.Nickname.GetHashCode() : 0))
            * 397 ^ (obj.Metadata != null
                ? obj.Metadata.OfType<Synchronization.Metadata.IProfileCloudMetadata>()
                    .Aggregate(17, (h, m) => unchecked(h * 31 + m.GetHashCode()))
                : 0);
    }
}
