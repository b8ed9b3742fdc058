namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Formats of a picture object's data: a device-independent bitmap or a metafile.
    /// </summary>
    public enum ExamViewPictureFormat
    {
        pictureTypeBMP = 1,
        pictureTypeMeta = 2
    }
}
