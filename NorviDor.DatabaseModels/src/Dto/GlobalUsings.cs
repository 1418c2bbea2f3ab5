// The data-transfer types live in NorviDor.DatabaseModels.Dto and are used throughout the models.
global using NorviDor.DatabaseModels.Dto;
