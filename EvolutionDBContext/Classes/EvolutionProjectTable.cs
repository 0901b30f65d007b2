/*
 * Reads and writes Evolution projects as CostCodeModel records with Code, Description and a
 * Blocked flag that is the inverse of the project's active state. The project list is read with
 * SQL filtered by branch, while single lookups and saves go through the Evolution SDK Project
 * object. SaveProject validates first. A new record must carry no code in the model, and its code
 * must not load through GetProjectByCode. An existing record must carry a code and must load by
 * the given code. Each public method returns a ResponseStatus that succeeds only when no error
 * text was set.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionProjectTable : EvolutionTable
    {
        private const string NO_PROJECTS_ERROR = "No Projects found.";

        public EvolutionProjectTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK) { }

        public EvolutionProjectTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager) { }

        #region db methods
        /// <summary>
        /// Lists projects with no branch or branch 0, plus the configured branch's projects when
        /// EvoBranchID is non-zero, ordered by code. branchIDTwo is bound only when the SQL uses
        /// it.
        /// </summary>
        private DataTable GetProjectList()
        {
            List<Parameter> aParameterList = new List<Parameter>();
            string SQLCommand = "SELECT ProjectCode, ProjectDescription, ActiveProject FROM Project WHERE";
            if (EvolutionSettings.EvoBranchID != 0)
                SQLCommand += " (Project_iBranchID IS NULL OR Project_iBranchID = @branchIDOne OR Project_iBranchID = @branchIDTwo) ORDER BY ProjectCode";
            else
                SQLCommand += " (Project_iBranchID IS NULL OR Project_iBranchID = @branchIDOne) ORDER BY ProjectCode";

            Parameter aParameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            aParameterList.Add(aParameter);
            if (EvolutionSettings.EvoBranchID != 0)
            {
                aParameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                aParameterList.Add(aParameter);
            }

            ResponseStatus aResponseStatus;
            return GetRows(SQLCommand, aParameterList, out aResponseStatus);
        }
        #endregion

        #region non-sdk methods
        /// <summary>
        /// Maps an SDK project. Blocked is the inverse of Active, so an inactive project is
        /// reported as blocked.
        /// </summary>
        private CostCodeModel GetInstance(Project evolutionProject)
        {
            CostCodeModel costCodeModel = new CostCodeModel()
            {
                Code = evolutionProject.Code,
                Description = evolutionProject.ProjectDescription,
                Blocked = !evolutionProject.Active
            };

            return costCodeModel;
        }

        /// <summary>
        /// Same mapping as GetInstance, but it reads the ActiveProject column of the list query.
        /// </summary>
        private CostCodeModel GetInstanceFromDataRow(DataRow dataRow)
        {
            CostCodeModel costCodeModel = new CostCodeModel()
            {
                Code = TryParseHelper.TryParseString(dataRow["ProjectCode"]),
                Description = TryParseHelper.TryParseString(dataRow["ProjectDescription"]),
                Blocked = !TryParseHelper.TryParseBool(dataRow["ActiveProject"]),
            };

            return costCodeModel;
        }

        /// <summary>
        /// Validate that projectModel is not populated as projectModel should have no code and code must not exist on database
        /// </summary>
        private string ValidateNewProjectModel(CostCodeModel costCodeModel, string code)
        {
            string validationError = "";
            if(costCodeModel.Code.Length > 0)
                validationError = "New Project model must not contain a code.";

            // Existence is tested by loading the code through the SDK, and a successful
            // GetProjectByCode means the code is taken. Any failed load counts as not existing,
            // including a failure caused by no SDK connection.
            if((validationError.Length == 0) && (GetProjectByCode(code).Response.RequestSuccessful == true))
                validationError = "Project with code '" + code + "' already exists.";

            return validationError;
        }
        #endregion

        /// <summary>
        /// Get List Of Projects
        /// </summary>
        public CostCodeModels GetAllProjects()
        {
            CostCodeModels costCodeModels = new CostCodeModels();
            ResponseStatus aResponseStatus = new ResponseStatus();

            // The list itself is read with SQL, but it is still refused without an SDK connection.
            if (EvolutionSDKConnected == true)
            {
                try
                {
                    CostCodeModel costCodeModel;

                    DataTable dataTable = GetProjectList();
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                costCodeModel = GetInstanceFromDataRow(dataRow);
                                costCodeModels.CostCodeModelList.Add(costCodeModel);
                            }
                        }
                        else
                            aResponseStatus.ResponseError = NO_PROJECTS_ERROR;
                    }
                    else
                        aResponseStatus.ResponseError = NO_PROJECTS_ERROR;
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError += "Error loading projects: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;


            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            costCodeModels.Response = aResponseStatus;
            return costCodeModels;
        }

        /// <summary>
        /// Get Project By Code
        /// </summary>
        public CostCodeModel GetProjectByCode(string code)
        {
            CostCodeModel costCodeModel = new CostCodeModel();
            ResponseStatus aResponseStatus = new ResponseStatus();

            if (EvolutionSDKConnected == true)
            {
                try
                {
                    // The SDK constructor loads the project by code. Any exception from loading
                    // becomes the error, and the empty model is returned with it.
                    Project project = new Project(code);
                    costCodeModel = GetInstance(project);
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError = "Error loading Project: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            costCodeModel.Response = aResponseStatus;
            return costCodeModel;
        }

        /// <summary>
        /// code is the key that is created or loaded. costCodeModel supplies Description and
        /// Blocked, and its own Code is only checked for being empty or not.
        /// </summary>
        public ResponseStatus SaveProject(CostCodeModel costCodeModel, string code, bool newRecord)
        {
            Project project = null;
            ResponseStatus aResponseStatus = new ResponseStatus();

            string validationError = "";
            if (newRecord == true)
            {
                validationError = ValidateNewProjectModel(costCodeModel, code);
            }
            else
            {
                //existing record, project model code must be populated and code must already exist in database
                if (costCodeModel.Code.Length == 0)
                    validationError = "Existing Project model must contain a code.";

                if (validationError.Length == 0)
                {
                    try
                    {
                        // Loading the existing project also serves as the existence check, and the
                        // loaded object is the one updated and saved below.
                        project = new Project(code);
                    }
                    catch (Exception)
                    {
                        validationError = "Project with code '" + code + "' does not exist.";
                    }
                }
            }

            if (validationError.Length == 0)
            {
                // For a new record, project is still null at this point, so it is created here
                // with the requested code before its fields are set.
                if (newRecord == true)
                    project = new Project() { Code = code };

                // The model's Description fills both the SDK Description and ProjectDescription.
                // GetInstance reads it back from ProjectDescription.
                project.Description = costCodeModel.Description;
                project.ProjectDescription = costCodeModel.Description;
                project.Active = !costCodeModel.Blocked;

                //save record
                try
                {
                    project.Save();
                }
                catch (Exception ex)
                {
                    // Validation has already passed on this path, so the only error left is a
                    // failed save.
                    aResponseStatus.ResponseError = "Error saving Project: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = validationError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            return aResponseStatus;
        }
    }
}
