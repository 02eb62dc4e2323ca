/*
 * Ties ICoDeSys to CCoDeSysClass through CoClass, and carries the same interface GUID as ICoDeSys.
 */
namespace PELTELOR.ElreVia.GarnoRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using _3S.CoDeSys.DeviceObject;

    [CoClass(typeof(CCoDeSysClass))]
    [Guid("314D0590-B273-4777-8FD6-94610ABED15A")]
    public interface CCoDeSys : ICoDeSys
    {
    }
}
