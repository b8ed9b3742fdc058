namespace garviNo.Desktop.StudentApplication
{
    using garviNo.Device;
    using PufferFish.Core.DataModel;
    using PufferFish.Core.DataModel.Entities;

    /// <summary>
    /// The desktop's end of one student tablet's connection: a device messenger on the accepted
    /// socket, with the student the tablet joined as.
    /// </summary>
    public class MobileStudentDataModelClient : DeviceMessenger, IMobileStudentDataModelClient
    {
        public MobileStudentDataModelClient(StudentEntity studentData)
        {
            StudentData = studentData;
        }

        public StudentEntity StudentData { get; private set; }
    }
}
