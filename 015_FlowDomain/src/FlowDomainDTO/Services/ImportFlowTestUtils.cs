namespace FlowDomainDTO.Services
{
    using System;
    using System.IO;
    using System.Xml;
    using FlowDomain;

    /// <summary>
    /// Opens .fll test files.
    /// </summary>
    public static class ImportFlowTestUtils
    {
        /// <summary>
        /// Reads the test in filePath and hands it to ok, or hands the reason to ko: FILE_NOT_FOUND,
        /// UnauthorizedAccessException when the file may not be read, FileError when it is not a
        /// test file, Exception for anything else. Both run on the caller's thread before this
        /// returns. An embedded image whose file is gone is written to a new temporary file, which
        /// the question then points at.
        /// </summary>
        public static void ImportFromFlowTest(string filePath, Action<FlowTestDefinition> ok, Action<FlowErrorCodes> ko)
        {
            FlowTestDefinition test;
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    ko(FlowErrorCodes.FILE_NOT_FOUND);
                    return;
                }

                FlowTestDefinitionDTO dto;
                using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(filePath)))
                {
                    dto = FlowBaseDTO.MemoryStreamToFlowEntity<FlowTestDefinitionDTO>(stream);
                }
                test = new FlowTestDefinitionTranslator().RestoreEntity(dto);

                foreach (FlowQuestionDefinition question in test.QuestionDefinitions)
                {
                    if (question.QuestionExtContentType == FlowContentType.Image && !string.IsNullOrEmpty(question.questionEmbedded)
                        && (string.IsNullOrEmpty(question.QuestionExtContent) || !File.Exists(question.QuestionExtContent)))
                    {
                        question.QuestionExtContent = WriteEmbeddedImage(question);
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                ko(FlowErrorCodes.UnauthorizedAccessException);
                return;
            }
            catch (InvalidOperationException)
            {
                // The XmlSerializer reports a document that is no test file this way.
                ko(FlowErrorCodes.FileError);
                return;
            }
            catch (XmlException)
            {
                ko(FlowErrorCodes.FileError);
                return;
            }
            catch (FormatException)
            {
                // Embedded image data that is no Base64.
                ko(FlowErrorCodes.FileError);
                return;
            }
            catch (Exception)
            {
                ko(FlowErrorCodes.Exception);
                return;
            }
            ok(test);
        }

        private static string WriteEmbeddedImage(FlowQuestionDefinition question)
        {
            string extension = string.IsNullOrEmpty(question.QuestionExtContent) ? string.Empty : Path.GetExtension(question.QuestionExtContent);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + (string.IsNullOrEmpty(extension) ? ".png" : extension));
            File.WriteAllBytes(file, Convert.FromBase64String(question.questionEmbedded));
            return file;
        }
    }
}
