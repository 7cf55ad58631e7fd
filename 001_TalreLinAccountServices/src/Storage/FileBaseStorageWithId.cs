/*
 * File-based data storage whose ToString() returns the id given at construction, so
 * DataStorageManager and DataStorageManagerAdderAndRemover register and remove it under that id.
 */
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    public class FileBaseStorageWithId : FileBaseDataStorage
    {
        private readonly string id;

        public FileBaseStorageWithId(IObjectFileStorer ofs, string id) : base(ofs)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return id;
        }
    }
}
