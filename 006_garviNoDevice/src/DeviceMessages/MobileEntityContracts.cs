using System;
using System.Linq;
using System.Reflection;
using garviNo.Cornerstone.Utility;
using ProtoBuf.Meta;
using PufferFish.Core.DataModel.Entities;
using PufferFish.Domain;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// The protobuf contracts of the student-app entities a data update carries: each entity travels
    /// as its own subtype of MobileEntityBase, with its public properties in name order. Every entity
    /// property is nullable, so a delta entity sends only the fields that changed. Members typed by
    /// an interface (the annotation commands) have no contract and do not travel this way. The
    /// constructed-response messages travel the same way with all their public properties, their
    /// annotation commands as AnnotationMetaCommand, the one class of IAnnotationMetaCommand.
    /// </summary>
    internal static class MobileEntityContracts
    {
        private static readonly Type[] Entities =
        {
            typeof(ClassroomEntity), typeof(StudentEntity), typeof(TeacherEntity), typeof(QuestionEntity),
            typeof(AnswerEntity), typeof(TestEntity), typeof(ConstructedResponseSessionEntity), typeof(AnnotationDataEntity)
        };

        public static void Register(RuntimeTypeModel model)
        {
            MetaType entityBase = model.Add(typeof(MobileEntityBase), false);
            entityBase.Add(1, "InstanceId");
            for (int i = 0; i < Entities.Length; i++)
            {
                entityBase.AddSubType(100 + i, Entities[i]);
                MetaType entity = model.Add(Entities[i], false);
                int tag = 1;
                foreach (PropertyInfo property in Entities[i].GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetSetMethod() != null && p.GetGetMethod() != null && !HasInterface(p.PropertyType))
                    .OrderBy(p => p.Name, StringComparer.Ordinal))
                {
                    entity.Add(tag++, property.Name);
                }
            }
            model.Add(typeof(DataUpdateDeviceMessage), false).Add(1, "DeltaEntityList");
            model.Add(typeof(IAnnotationMetaCommand), false).AddSubType(1, typeof(AnnotationMetaCommand));
            foreach (Type type in new[] { typeof(AnnotationMetaCommand), typeof(StartConstructedResponseDeviceMessage), typeof(MobileApplicationAnnotationDataDeviceMessage),
                typeof(ShareStudentContentDeviceMessage), typeof(ShareStudentContentDeviceMessage.ShareStudentContentInfo) })
            {
                MetaType message = model.Add(type, false);
                int tag = 1;
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetSetMethod() != null && p.GetGetMethod() != null).OrderBy(p => p.Name, StringComparer.Ordinal))
                {
                    message.Add(tag++, property.Name);
                }
            }
        }

        private static bool HasInterface(Type type)
        {
            return (type.IsInterface && !type.IsGenericType) || type.GetGenericArguments().Any(HasInterface);
        }
    }
}
